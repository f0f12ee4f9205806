// Stand-in for the app server, which can't be had here: it hosts the KWfNprocWCF contract over
// net.tcp and answers each call with what it computes from what it is sent, keeping rows in
// memory. It prints one line for each call it receives. Run it as: AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KWfNprocBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKWfNprocWCF
    {
        private static readonly Dictionary<string, List<object>> Rows = new Dictionary<string, List<object>>();
        private bool loggedIn;

        public static void Main(string[] args)
        {
            using (ServiceHost host = Host(int.Parse(args[0])))
            {
                Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Opens a host of this service at net.tcp://localhost:port/KWfNprocWCF.
        /// </summary>
        public static ServiceHost Host(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            KnownTypesOperationBehavior.ApplyTo(host.AddServiceEndpoint(typeof(IKWfNprocWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KWfNprocWCF"));
            host.Open();
            return host;
        }

        /// <summary>
        /// Prints the call with its arguments; a session that has not logged in gets a fault.
        /// </summary>
        private void Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (!loggedIn && operation != "ProgramLogin")
                throw new FaultException("This session has not logged in: call ProgramLogin first");
        }

        private static string Show(object value)
        {
            if (value == null)
                return "null";
            object[] array = value as object[];
            return array == null ? value.ToString() : "{ " + string.Join(", ", array.Select(Show)) + " }";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Rows)
            {
                if (!Rows.ContainsKey(ProviderName))
                    Rows[ProviderName] = new List<object>();
                Rows[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object[] records;
            lock (Rows)
            {
                List<object> rows;
                records = Rows.TryGetValue(ProviderName, out rows) ? rows.ToArray() : new object[0];
            }
            if (Count >= 0)
                records = records.Take(Count).ToArray();
            RecsOut = records.Length;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (Rows)
                return string.Join(",", Rows.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "No user was given to log in";
                return 1;
            }
            loggedIn = true;
            pDataOUT = pDataIN;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(program + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
