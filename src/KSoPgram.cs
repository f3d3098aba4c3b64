/*
 * Exposes a remote service to COM clients by forwarding each call to a WCF channel of
 * IKSoPgramWCF, turning COM variants such as DBNull or a bare object into the object[] arguments
 * the contract expects. Set_Appserver must run first: it stores server and port and builds the
 * channel held in com. ProgramLogin keeps its input in g_data_in, and InicializaServer later
 * replays that login on a new channel. Six of the AS_ methods do this after a
 * CommunicationException and then retry once. Every failure reaches the caller as a COMException,
 * and Dispose closes or aborts the channel.
 */
using Midas;
using KactusDiscovery;
using KSoPgramBD.ServiceReference;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KSoPgramBD
{

    /// <summary>
    /// The fixed Guid and ComVisible let COM clients bind to this interface by ID, so changing the
    /// Guid or the order of its members breaks clients built against it.
    /// </summary>
    [Guid("0C66D2EF-6B6A-4698-831C-5718D306C164")]
    [ComVisible(true)]
    public interface IKSoPgram
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Returns an int status; InicializaServer treats any non-zero value as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual builds a class interface from every public member, including the Midas.IAppServer
    /// methods, for early- and late-bound COM callers. ProgId lets them create the object by name.
    /// </summary>
    [Guid("E41C7CF5-CC41-41EF-B000-808FC74DE103")]
    [ComVisible(true)]
    [ProgId("KSoPgramBD.KSoPgram")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KSoPgram : IKSoPgram, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Proxy for the remote service, null until Set_Appserver runs. A call before that throws
        /// NullReferenceException inside the try block, and the general handler turns it into a
        /// COMException.
        /// </summary>
        private IKSoPgramWCF com;
        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can send the same login again
        /// after reconnecting.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Filled by the replayed login; it becomes the COMException text when that replay returns
        /// non-zero.
        /// </summary>
        private string g_Txterror;

        /// <summary>
        /// Fixed text appended after the exception type name on timeouts and, in several methods,
        /// on transport failures; the exception's own message is not included.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor; no channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public KSoPgram() { }

        /// <summary>
        /// Rebuilds the channel from the stored server and port, then replays the stored login. The
        /// contract requires a session and a new channel opens a new one, so the login is sent
        /// again on it.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_StServidor, g_StPuerto);
            int intResult = this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror);

            // For example, if the replay returns 1 with error text "x", this raises
            // COMException("x"), and the retrying caller never makes its second call.
            if (intResult != 0)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        private string g_StServidor;
        private string g_StPuerto;
        /// <summary>
        /// Stores server and port before building the channel so InicializaServer can reconnect to
        /// the same endpoint later.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_StServidor = pStServidor;
            g_StPuerto = pStPuerto;

            // Aborts the previous channel before replacing it. Every reconnect goes through here.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            // The Channel is cast to IClientChannel in this method, in ProgramLogin and in
            // Dispose, so it must implement that interface.
            com = new ServiceWrapper<IKSoPgramWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Catch order matters. FaultException derives from CommunicationException, so service
        /// faults are reported with their own message and only transport failures reach the retry
        /// branch. TimeoutException is not a CommunicationException and gets its own handler.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object oRes = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop hands to the caller
                // as a Null variant rather than an empty reference.
                if (oRes == null)
                    return DBNull.Value;
                else
                    return oRes;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again and repeats the call once. An exception from this
                // second attempt is thrown inside the catch block, so the handlers below do not
                // wrap it and it reaches the caller as is.
                this.InicializaServer();
                object oRes = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (oRes == null)
                    return DBNull.Value;
                else
                    return oRes;
            }
            catch (System.TimeoutException ex)
            {
                // The text is "System.TimeoutException", two spaces, then Message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                // Any other error, such as a NullReferenceException when Set_Appserver was never
                // called, becomes a COMException whose text is the type name followed directly by
                // its message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The contract takes Params as object[], but COM passes a variant, so the inputs are
        /// normalized before the call.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {


            // A null command becomes "" so the service always receives a string.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            object[] Params2;
            // If Params was DBNull, it is now "" and becomes the one-element array {""}. A string
            // "abc" becomes {"abc"}, and an object[] is passed on unchanged.
            if (Params is object[] && !(Params is DBNull))
                Params2 = (object[])Params;
            else
            {
                Params2 = new object[1];
                Params2[0] = Params;
            }

            try
            {
                object oRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                // On success the caller's Params is reset to an empty string; whatever Params2
                // holds after the call is not copied back.
                Params = "";
                return oRes;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry as AS_ApplyUpdates, reusing the already
                // normalized CommandText and Params2.
                this.InicializaServer();
                object oRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                Params = ""; 
                return oRes;
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalization runs before the try block. DBNull becomes {""} and any other value is cast
        /// to object[], so a non-array Data throws InvalidCastException straight to the caller
        /// without COMException wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] Data2;
            if (!(Data is DBNull))
                Data2 = (object[])Data;
            else
            {
                Data2 = new object[1];
                Data2[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Data2);

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A transport failure triggers one reconnect, login replay and repeat of the
                // request.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, Data2);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Follows the same handler chain, with one reconnect-and-retry on a transport failure.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// OwnerData is passed by ref through to the service, so values the service writes into it
        /// reach the caller, on the retry as well.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Row is passed through without normalization, unlike Data in AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Unlike the other AS_ methods, a CommunicationException here is not retried; it is
        /// reported with its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                 com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// g_data_in is saved before the cast, so it holds this input even if the cast or the call
        /// then fails, and InicializaServer replays whatever was stored last.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A null input casts to null. A value that is not an object[] throws
                // InvalidCastException, which the last handler reports with its message only,
                // without the type name.
                object[] varDataIn = (object[])p_data_in;
                object[] varDataOut;
                // p_txtError is set by the service and returned to the caller with the status.
                int intResult = com.ProgramLogin(varDataIn, out varDataOut, out p_txtError);
                p_data_out = varDataOut;
                return intResult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                if (((System.ServiceModel.IClientChannel)com).State != System.ServiceModel.CommunicationState.Opened)
                    throw new System.Runtime.InteropServices.COMException(ex.Message);
                else
                {
                    throw new System.Runtime.InteropServices.COMException(ex.Message);
                }
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// Has no reconnect on transport failures. A DBNull input becomes {""} before the try
        /// block, and any other value is cast there, so a non-array input throws
        /// InvalidCastException unwrapped.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] varDataIn;
            if (pDataIN is DBNull)
            {
                varDataIn = new object[1];
                varDataIn[0] = "";
            }
            else
            {
                varDataIn = (object[])pDataIN;
            }

            try
            {
                object[] varDataOut;
                int intResult = com.Generic(varDataIn, out varDataOut);
                pDataOUT = varDataOut;
                return intResult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                // Transport failures report the type name followed directly by Message, not the
                // exception's own text.
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Returns the service's DateTime unchanged. From this method on, the COMException texts
        /// put two spaces between the type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// The cast is inside the try block, so a non-array pArrPrograma is reported as
        /// "System.InvalidCastException", two spaces, then its message. pDataOUT is set only after
        /// a successful call.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] varArrPrograma = (object[])pArrPrograma;
                object[] varDataOut;
                com.BuscarPathProgramaArreglo(varArrPrograma, pStParams, pStTipUsua, pStCodUsua, out varDataOut);
                pDataOUT = varDataOut;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's int unchanged, with no reconnect on transport failures; a
        /// non-array input is reported the same way as in BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] varDataIN = (object[])pDataIN;
                int intResult = com.GenerarRMT(varDataIN);
                return intResult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the array without a result, with no reconnect on transport failures.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] varDataIN = (object[])pDataIN;
                com.AsignaEmpresa(varDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The status and pStError both come from the service and go back to the caller unchanged;
        /// pDataOUT is assigned only when the call succeeds.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] varDataIN = (object[])pDataIN;
                object[] varDataOut;
                int intResult = com.EjecutarSQL(varDataIN, out varDataOut, out pStError);
                pDataOUT = varDataOut;
                return intResult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Close on a faulted WCF channel throws CommunicationObjectFaultedException, so a faulted
        /// channel is aborted instead. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }

    }
} 
