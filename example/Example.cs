/*
 * Connects a client to the server named on the command line (host, port, user, password) and logs
 * in, returning 1 if login gives a nonzero code; otherwise it sends a delta, reads records back,
 * sets the company, calls Generic, prints each result and returns 0.
 */
using KSoPgramBD;
using System;

namespace Example
{
    /// <summary>
    /// Plays the COM client: Example HOST PORT USER PASSWORD.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            KSoPgram varServidor = new KSoPgram();
            varServidor.Set_Appserver(args[0], args[1]);
            object varDataOut;
            string stError;
            int intResult = varServidor.ProgramLogin(new object[] { args[2], args[3] }, out varDataOut, out stError);
            Console.WriteLine("ProgramLogin: " + intResult + " " + stError);
            // On a failed login the client is still disposed before the early return.
            if (intResult != 0)
            {
                varServidor.Dispose();
                return 1;
            }
            Console.WriteLine("BuscarFechaServidor: " + varServidor.BuscarFechaServidor());

            int intErrores;
            object varOwnerData = null;
            varServidor.AS_ApplyUpdates("Empleados", new byte[] { 1, 2, 3 }, -1, out intErrores, ref varOwnerData);
            Console.WriteLine("AS_ApplyUpdates: " + intErrores + " errores");
            int intRegistros;
            // DBNull.Value passes no parameters; the tests expect it to reach the server as an
            // empty list.
            object varParams = DBNull.Value;
            object varDatos = varServidor.AS_GetRecords("Empleados", -1, out intRegistros, 0, null, ref varParams, ref varOwnerData);
            Console.WriteLine("AS_GetRecords: " + intRegistros + " paquete(s), " + BitConverter.ToString((byte[])varDatos));

            varServidor.AsignaEmpresa(new object[] { "01" });
            intResult = varServidor.Generic(new object[] { "uno", "dos" }, out varDataOut);
            Console.WriteLine("Generic: " + intResult + " -> " + string.Join(",", (object[])varDataOut));
            varServidor.Dispose();
            return 0;
        }
    }
}
