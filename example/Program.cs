// Does the COM client's part: Example.exe HOST PORT USER PASSWORD
using System;
using KWfNprocBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KWfNproc proc = new KWfNproc();
            // The host and port come from the first two arguments, both passed as strings.
            proc.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = proc.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            // ProgramLogin gives 1 when the login fails, with the reason in error.
            if (login == 1)
                return;

            int errorCount;
            object ownerData = "";
            proc.AS_ApplyUpdates("Empleados", new object[] { 1, "Ana" }, 0, out errorCount, ref ownerData);

            int recsOut;
            object parameters = DBNull.Value;
            // The cast and the foreach expect the result to be an object[] whose items are
            // themselves object[] rows.
            object[] rows = (object[])proc.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            foreach (object[] row in rows)
                Console.WriteLine("Row: " + string.Join(", ", row));
            Console.WriteLine("BuscarFechaServidor: " + proc.BuscarFechaServidor());
            // Dispose closes proc's channel; later calls on proc throw a COMException and never
            // reach the server.
            proc.Dispose();
        }
    }
}
