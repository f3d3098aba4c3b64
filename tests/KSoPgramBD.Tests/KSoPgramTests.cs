/*
 * Checks the KSoPgram client end to end against an AppServer.ServidorAplicacion host opened in the
 * test process over net.tcp on loopback. Servidor is an xUnit class fixture, so one host on one
 * port serves every test in KSoPgramTests, while each test builds its own client and most log it
 * in through Ingresar. Faults thrown by the server are expected to reach the caller as
 * COMException carrying the fault's text.
 */
using KSoPgramBD;
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;

namespace KSoPgramBD.Tests
{
    /// <summary>
    /// Opens the stand-in application server in the test process, on a free loopback port.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly string stPuerto;
        private readonly ServiceHost varHost;

        public Servidor()
        {
            // Binding port 0 makes the OS choose a free loopback port; the listener is stopped at
            // once so the host can take that same port.
            TcpListener varLibre = new TcpListener(IPAddress.Loopback, 0);
            varLibre.Start();
            int intPuerto = ((IPEndPoint)varLibre.LocalEndpoint).Port;
            varLibre.Stop();
            stPuerto = intPuerto.ToString();
            varHost = AppServer.ServidorAplicacion.Abrir(intPuerto);
        }

        public void Dispose()
        {
            varHost.Close();
        }
    }

    public class KSoPgramTests : IClassFixture<Servidor>
    {
        private readonly Servidor varServidor;

        public KSoPgramTests(Servidor varServidor)
        {
            this.varServidor = varServidor;
        }

        /// <summary>
        /// Points a new client at the fixture's host without logging in, so every call but
        /// ProgramLogin is expected to fail on the server's session check.
        /// </summary>
        private KSoPgram Conectar()
        {
            KSoPgram varCliente = new KSoPgram();
            varCliente.Set_Appserver("127.0.0.1", varServidor.stPuerto);
            return varCliente;
        }

        /// <summary>
        /// A login that does not return 0 fails the calling test here, before its own asserts run.
        /// </summary>
        private KSoPgram Ingresar()
        {
            KSoPgram varCliente = Conectar();
            object varDataOut;
            string stError;
            Assert.Equal(0, varCliente.ProgramLogin(new object[] { "ana", "secreto" }, out varDataOut, out stError));
            return varCliente;
        }

        [Fact]
        public void ConectaEIngresa()
        {
            using (KSoPgram varCliente = Conectar())
            {
                object varDataOut;
                string stError;
                int intResult = varCliente.ProgramLogin(new object[] { "ana", "secreto" }, out varDataOut, out stError);
                Assert.Equal(0, intResult);
                Assert.Equal("", stError);
                Assert.Equal("ana", ((object[])varDataOut)[0]);
            }
        }

        [Fact]
        public void LoginRechazadoYLlamadaSinLogin()
        {
            using (KSoPgram varCliente = Conectar())
            {
                object varDataOut;
                string stError;
                // An empty password returns 1 with the server's message and leaves the session
                // logged out, so the next call's fault comes back as a COMException whose message
                // is the fault's text.
                Assert.Equal(1, varCliente.ProgramLogin(new object[] { "ana", "" }, out varDataOut, out stError));
                Assert.Equal("Usuario o clave vacios", stError);
                System.Runtime.InteropServices.COMException varError = Assert.Throws<System.Runtime.InteropServices.COMException>(() => varCliente.BuscarFechaServidor());
                Assert.Equal("La sesion no ha ingresado: llame ProgramLogin primero", varError.Message);
            }

            // A login whose server is gone (Mono reports it as a timeout) is no success.
            Servidor varOtro = new Servidor();
            using (KSoPgram varCliente = new KSoPgram())
            {
                varCliente.Set_Appserver("127.0.0.1", varOtro.stPuerto);
                object varDataOut;
                string stError;
                Assert.Equal(0, varCliente.ProgramLogin(new object[] { "ana", "secreto" }, out varDataOut, out stError));
                varOtro.Dispose();
                // After that host is closed, the same login is expected to throw, with the
                // exception's type name and a fixed text joined with no separator as its message.
                System.Runtime.InteropServices.COMException varError = Assert.Throws<System.Runtime.InteropServices.COMException>(() => varCliente.ProgramLogin(new object[] { "ana", "secreto" }, out varDataOut, out stError));
                Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", varError.Message);
            }
        }

        [Fact]
        public void ApplyUpdatesYGetRecords()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                int intErrores;
                object varOwnerData = null;
                // The server returns null for a delta; the client is expected to hand that back as
                // DBNull.Value, with no errors counted.
                Assert.Equal(DBNull.Value, varCliente.AS_ApplyUpdates("Empleados", new byte[] { 1, 2 }, -1, out intErrores, ref varOwnerData));
                Assert.Equal(0, intErrores);

                int intRegistros;
                object varParams = 5;
                // One delta {1,2} is stored, so the records are its bytes and RecsOut is 1; the
                // scalar 5 arrives as a one-item list and the null command text as empty text,
                // giving "(5)", and Params comes back as empty text.
                object varDatos = varCliente.AS_GetRecords("Empleados", -1, out intRegistros, 0, null, ref varParams, ref varOwnerData);
                Assert.Equal(new byte[] { 1, 2 }, varDatos);
                Assert.Equal(1, intRegistros);
                Assert.Equal("(5)", varOwnerData);
                Assert.Equal("", varParams);

                // DBNull.Value as Params gives an empty list, hence "SELECT()"; an object array
                // passes its items, hence "SELECT(1,b)".
                varParams = DBNull.Value;
                varCliente.AS_GetRecords("Empleados", -1, out intRegistros, 0, "SELECT", ref varParams, ref varOwnerData);
                Assert.Equal("SELECT()", varOwnerData);
                varParams = new object[] { 1, "b" };
                varCliente.AS_GetRecords("Empleados", -1, out intRegistros, 0, "SELECT", ref varParams, ref varOwnerData);
                Assert.Equal("SELECT(1,b)", varOwnerData);
            }
        }

        [Fact]
        public void DataRequest()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                Assert.Equal("2:a,b", varCliente.AS_DataRequest("Empleados", new object[] { "a", "b" }));
                // DBNull.Value as Data is expected to arrive as one item that joins as empty text,
                // so the count is 1 and nothing follows the colon.
                Assert.Equal("1:", varCliente.AS_DataRequest("Empleados", DBNull.Value));
            }
        }

        [Fact]
        public void RowRequest()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                object varOwnerData = null;
                // The row comes back unchanged and the request type is echoed through OwnerData.
                Assert.Equal(new byte[] { 9 }, varCliente.AS_RowRequest("Empleados", new byte[] { 9 }, 3, ref varOwnerData));
                Assert.Equal(3, varOwnerData);
            }
        }

        [Fact]
        public void ProviderNamesYGetParams()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                int intErrores;
                object varOwnerData = null;
                // Applying a delta is what registers a provider name in the session, so in this
                // fresh session the list is just "Cargos".
                varCliente.AS_ApplyUpdates("Cargos", new byte[] { 1 }, -1, out intErrores, ref varOwnerData);
                Assert.Equal("Cargos", varCliente.AS_GetProviderNames());
                Assert.Equal("Params:Cargos", varCliente.AS_GetParams("Cargos", ref varOwnerData));
            }
        }

        [Fact]
        public void Execute()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                object varParams = 7;
                object varOwnerData = null;
                varCliente.AS_Execute("Empleados", "DELETE", ref varParams, ref varOwnerData);
                Assert.Equal("Empleados:DELETE(7)", varOwnerData);
            }
        }

        [Fact]
        public void AsignaEmpresaYGeneric()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                // Generic returns how many items it got and appends the company set here as the
                // last out item; DBNull.Value counts as one empty item, giving 1 and {"", "01"}.
                varCliente.AsignaEmpresa(new object[] { "01" });
                object varDataOut;
                Assert.Equal(2, varCliente.Generic(new object[] { "uno", "dos" }, out varDataOut));
                Assert.Equal(new object[] { "uno", "dos", "01" }, varDataOut);
                Assert.Equal(1, varCliente.Generic(DBNull.Value, out varDataOut));
                Assert.Equal(new object[] { "", "01" }, varDataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                // The server reads its clock during the call, so a minute either side absorbs the
                // time between its reading and the test's.
                Assert.InRange(varCliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                varCliente.ActualizarSalidas("P1");
                // The server keeps each program code once per session, so a second exit for P1
                // faults and arrives as a COMException with the server's text.
                System.Runtime.InteropServices.COMException varError = Assert.Throws<System.Runtime.InteropServices.COMException>(() => varCliente.ActualizarSalidas("P1"));
                Assert.Equal("La salida del programa P1 ya fue registrada", varError.Message);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                object varDataOut;
                // Each program maps to type/user/program.exe, a space and the params, in input
                // order.
                varCliente.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "ana", out varDataOut);
                Assert.Equal(new object[] { "A/ana/P1.exe -x", "A/ana/P2.exe -x" }, varDataOut);
            }
        }

        [Fact]
        public void GenerarRMT()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                Assert.Equal(3, varCliente.GenerarRMT(new object[] { 1, 2, 3 }));
                // A plain string in place of an object array is expected to fail with a cast
                // error; only the exception's type name is checked in the message.
                System.Runtime.InteropServices.COMException varError = Assert.Throws<System.Runtime.InteropServices.COMException>(() => varCliente.GenerarRMT("texto"));
                Assert.Contains("System.InvalidCastException", varError.Message);
            }
        }

        [Fact]
        public void EjecutarSQL()
        {
            using (KSoPgram varCliente = Ingresar())
            {
                // The company is set first because the SQL answer echoes it ahead of the
                // statement; an empty statement returns 1 with its message.
                varCliente.AsignaEmpresa(new object[] { "02" });
                object varDataOut;
                string stError;
                Assert.Equal(0, varCliente.EjecutarSQL(new object[] { "SELECT 1" }, out varDataOut, out stError));
                Assert.Equal(new object[] { "02", "SELECT 1" }, varDataOut);
                Assert.Equal(1, varCliente.EjecutarSQL(new object[] { "" }, out varDataOut, out stError));
                Assert.Equal("Sentencia SQL vacia", stError);
            }
        }

        [Fact]
        public void DisposeCierraLaConexion()
        {
            // No using block here: the test disposes explicitly, then expects a call on the
            // disposed client to throw COMException.
            KSoPgram varCliente = Ingresar();
            varCliente.Dispose();
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => varCliente.BuscarFechaServidor());
        }
    }
}
