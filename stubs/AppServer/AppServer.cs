// Stand-in for the application server that KSoPgram forwards its calls to: a plain host of the
// contract IKSoPgramWCF over net.tcp on 127.0.0.1, one instance per session, with no database.
// Each answer is made from the call's input and its session's state.
using KSoPgramBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    // Mono sends a thrown FaultException's own text to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKSoPgramWCF
    {
        private string stUsuario;
        private string stEmpresa = "";
        private readonly Dictionary<string, List<byte[]>> dicProveedores = new Dictionary<string, List<byte[]>>();
        private readonly List<string> lstSalidas = new List<string>();

        /// <summary>
        /// Opens the host at net.tcp://127.0.0.1:port/ with the binding and path of ServiceWrapper.
        /// </summary>
        public static ServiceHost Abrir(int intPuerto)
        {
            ServiceHost varHost = new ServiceHost(typeof(ServidorAplicacion), new Uri("net.tcp://127.0.0.1:" + intPuerto + "/"));
            varHost.AddServiceEndpoint(typeof(IKSoPgramWCF), new NetTcpBinding(SecurityMode.None), typeof(IKSoPgramWCF).Name);
            varHost.Open();
            return varHost;
        }

        public static void Main(string[] args)
        {
            ServiceHost varHost = Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en " + varHost.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        private void RevisarSesion()
        {
            if (stUsuario == null)
                throw new FaultException("La sesion no ha ingresado: llame ProgramLogin primero");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string stUser = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string stClave = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            pDataOUT = null;
            if (string.IsNullOrEmpty(stUser) || string.IsNullOrEmpty(stClave))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            stUsuario = stUser;
            pDataOUT = new object[] { stUser, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RevisarSesion();
            if (!dicProveedores.ContainsKey(ProviderName))
                dicProveedores[ProviderName] = new List<byte[]>();
            dicProveedores[ProviderName].Add((byte[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RevisarSesion();
            List<byte[]> lstDatos;
            dicProveedores.TryGetValue(ProviderName, out lstDatos);
            RecsOut = lstDatos == null ? 0 : lstDatos.Count;
            // Tells back the command it was asked to run, with its parameters.
            OwnerData = CommandText.Trim() + "(" + string.Join(",", Params) + ")";
            return lstDatos == null ? null : lstDatos.SelectMany(varDato => varDato).ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RevisarSesion();
            return Data.Length + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            RevisarSesion();
            return string.Join(",", dicProveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RevisarSesion();
            return "Params:" + ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RevisarSesion();
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RevisarSesion();
            OwnerData = ProviderName + ":" + CommandText + "(" + Params + ")";
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RevisarSesion();
            pDataOUT = pDataIN.Concat(new object[] { stEmpresa }).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RevisarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RevisarSesion();
            if (lstSalidas.Contains(pStCodProg))
                throw new FaultException("La salida del programa " + pStCodProg + " ya fue registrada");
            lstSalidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RevisarSesion();
            pDataOUT = pArrPrograma.Select(varProg => (object)(pStTipUsua + "/" + pStCodUsua + "/" + varProg + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RevisarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RevisarSesion();
            stEmpresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RevisarSesion();
            string stSentencia = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            if (stSentencia.Trim() == "")
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { stEmpresa, stSentencia };
            pStError = "";
            return 0;
        }
    }
}
