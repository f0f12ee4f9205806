/*
 * Runs KWfNproc end to end against the AppServer service, hosted in this process on a free
 * loopback port. The constructor sends Console output to a ServerLines writer, so every line the
 * service prints for a call it receives can be searched afterwards. It also points KWfNproc at
 * that host, and Dispose aborts the host. Tests check results, out and ref values, errors
 * surfacing as COMException, and recovery after the host restarts or a call times out.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KWfNprocBD;
using Xunit;
using Server = AppServer.AppServer;

namespace Tests
{
    /// <summary>
    /// Calls KWfNproc as a COM client does, against the app server stand-in hosted on a free
    /// loopback port. The stand-in's printed lines show what reached the server.
    /// </summary>
    public class KWfNprocTests : IDisposable
    {
        /// <summary>
        /// Keeps the stand-in's lines; with DelayNextLine set, the server is held that long after
        /// it has printed, and so has run, its next call.
        /// </summary>
        private class ServerLines : StringWriter
        {
            /// <summary>
            /// Read and cleared by the next WriteLine, so one delay applies to exactly one printed
            /// line.
            /// </summary>
            public TimeSpan DelayNextLine = TimeSpan.Zero;

            public override void WriteLine(string value)
            {
                TimeSpan delay = DelayNextLine;
                DelayNextLine = TimeSpan.Zero;
                base.WriteLine(value);
                // AppServer.Call prints before the operation's body runs, so this sleep holds back
                // the body and the reply after the line is already recorded.
                Thread.Sleep(delay);
            }
        }

        private readonly ServerLines serverLines = new ServerLines();
        private readonly int port;
        private ServiceHost host;
        private readonly KWfNproc proc = new KWfNproc();

        public KWfNprocTests()
        {
            // Console output is process-wide, so the in-process server's lines land in
            // serverLines.
            Console.SetOut(serverLines);
            // Port 0 lets the OS choose a free port; the listener is stopped at once so the
            // service host can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Server.Host(port);
            proc.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Abort drops open sessions immediately instead of waiting for them to close.
            host.Abort();
        }

        private int Login(string user, out object dataOut, out string error)
        {
            // The server's login check looks only at the first item, the user.
            return proc.ProgramLogin(new object[] { user, "secreto" }, out dataOut, out error);
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
        }

        /// <summary>
        /// Makes the next call on KWfNproc's channel time out after a second, and the server take two.
        /// </summary>
        private void TimeOutNextCall()
        {
            // The cast to IContextChannel needs KWfNproc's private field com to hold the WCF
            // channel.
            object com = typeof(KWfNproc).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proc);
            ((IContextChannel)com).OperationTimeout = TimeSpan.FromSeconds(1);
            // A 2-second hold against a 1-second client timeout makes the call time out after the
            // server has received it.
            serverLines.DelayNextLine = TimeSpan.FromSeconds(2);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana", "secreto" }, dataOut);

            // An empty user makes the server return 1 with its message in pStError.
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Contains("No user", error);
        }

        [Fact]
        public void RowsAppliedAreReadBack()
        {
            Login();
            int errorCount, recsOut;
            object ownerData = "";
            // The server returns null, and the test expects DBNull.Value at the COM side.
            Assert.Equal(DBNull.Value, proc.AS_ApplyUpdates("Rows", new object[] { 1, "Ana" }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object parameters = 5;
            object records = proc.AS_GetRecords("Rows", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(new object[] { new object[] { 1, "Ana" } }, records);
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            // Show prints a null as "null", so the empty field after 0 means the null CommandText
            // reached the server as an empty string, and the scalar 5 arrived as the one-item
            // array { 5 }.
            Assert.Contains("AS_GetRecords(Rows, -1, 0, , { 5 }, )", serverLines.ToString());
            Assert.Contains("Rows", (string)proc.AS_GetProviderNames());
        }

        [Fact]
        public void EachCallReturnsWhatTheServerComputed()
        {
            Login();
            // The server echoes Data, so DBNull.Value is expected to reach it as a one-item array
            // holding an empty string.
            Assert.Equal(new object[] { "" }, proc.AS_DataRequest("P", DBNull.Value));
            object ownerData = "dueño";
            Assert.Equal("dueño", proc.AS_GetParams("P", ref ownerData));
            Assert.Equal(new object[] { 7 }, proc.AS_RowRequest("P", new object[] { 7 }, 2, ref ownerData));
            object parameters = "x";
            proc.AS_Execute("P", "DELETE FROM T", ref parameters, ref ownerData);

            object dataOut;
            Assert.Equal(0, proc.Generic(new object[] { "g" }, out dataOut));
            Assert.Equal(new object[] { "g" }, dataOut);
            // The server answers DateTime.Now; the window allows for the call's duration.
            Assert.InRange(proc.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            proc.ActualizarSalidas("PRG1");
            proc.BuscarPathProgramaArreglo(new object[] { "PRG1", "PRG2" }, "-a", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "PRG1 -a", "PRG2 -a" }, dataOut);
            Assert.Equal(3, proc.GenerarRMT(new object[] { 1, 2, 3 }));
            proc.AsignaEmpresa(new object[] { "E1" });
            string error;
            Assert.Equal(0, proc.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal("", error);

            // Calls that return nothing are checked through the server's printed lines.
            string lines = serverLines.ToString();
            Assert.Contains("AS_Execute(P, DELETE FROM T, x, dueño)", lines);
            Assert.Contains("ActualizarSalidas(PRG1)", lines);
            Assert.Contains("AsignaEmpresa({ E1 })", lines);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            proc.Dispose();
            object dataOut;
            Assert.Throws<COMException>(() => proc.Generic(new object[] { "g" }, out dataOut));
            // The missing Generic line shows that the failure happens on the client and nothing
            // reaches the server.
            Assert.DoesNotContain("Generic", serverLines.ToString());
        }

        [Fact]
        public void ACallBeforeLoginRaisesTheServersFault()
        {
            // Without a login, the server's FaultException is expected to reach the caller as a
            // COMException with the fault's message.
            COMException e = Assert.Throws<COMException>(() => proc.BuscarFechaServidor());
            Assert.Contains("has not logged in", e.Message);
        }

        [Fact]
        public void ALostConnectionReconnectsAndLogsInAgain()
        {
            Login();
            // Restarting the host drops the logged-in session, and the new PerSession instance
            // refuses calls until ProgramLogin. The call below succeeding therefore requires
            // KWfNproc to reconnect and log in again by itself.
            host.Abort();
            host = Server.Host(port);

            int recsOut;
            object parameters = "", ownerData = "";
            Assert.Equal(new object[0], proc.AS_GetRecords("None", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        }

        [Fact]
        public void AWriteThatTimesOutIsNotSentAgainButTheSessionIsRenewed()
        {
            Login();
            TimeOutNextCall();
            object dataOut;
            string error;
            COMException e = Assert.Throws<COMException>(() => proc.EjecutarSQL(new object[] { "UPDATE T" }, out dataOut, out error));
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            // This call succeeding shows the session was renewed after the timeout.
            Assert.Equal(0, proc.EjecutarSQL(new object[] { "SELECT 3" }, out dataOut, out error));

            TimeOutNextCall();
            int errorCount, recsOut;
            object ownerData = "";
            Assert.Throws<COMException>(() => proc.AS_ApplyUpdates("Late", new object[] { 2, "Luis" }, 0, out errorCount, ref ownerData));
            object parameters = "";
            Assert.Single((object[])proc.AS_GetRecords("Late", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            // Exactly one Late row and one UPDATE T line mean each timed-out write reached the
            // server once and was not sent again.
            Assert.Single(serverLines.ToString().Split('\n'), line => line.StartsWith("EjecutarSQL({ UPDATE T })"));
        }

        [Fact]
        public void AServerGoneReportsTheSessionExpired()
        {
            Login();
            host.Abort();
            COMException e = Assert.Throws<COMException>(() => proc.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);

            // Under Mono only the first call on a dropped channel fails as a communication
            // failure, so the login is tried on a new one.
            host = Server.Host(port);
            proc.Set_Appserver("localhost", port.ToString());
            Login();
            host.Abort();
            object dataOut;
            string error;
            // With the server gone after a login, ProgramLogin is expected not to throw but to
            // return 0, with dataOut 0 and a non-empty error.
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
