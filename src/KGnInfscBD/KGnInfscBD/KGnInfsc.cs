/*
 * Exposes a COM object that passes each client call on to a WCF channel typed as IKGnInfscWCF,
 * turning WCF failures into COMException. Set_Appserver must run first, since it creates the
 * channel and stores the server and port. ProgramLogin then stores its input, so InicializaServer
 * can later rebuild the channel and log in again with the same data. AS_ApplyUpdates,
 * AS_GetRecords and EjecutarSQL call InicializaServer and repeat the call once on a
 * CommunicationException or TimeoutException. Four more methods do so only on a
 * CommunicationException. Dispose closes or aborts the current channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KGnInfscBD.ServiceReference;
using KactusDiscovery;

namespace KGnInfscBD
{
    [Guid("12E7AC83-5589-4CD6-9ED1-FB38C87911BA")]
    [ProgId("KGnInfscBD.KGnInfsc")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KGnInfsc: IKGnInfsc, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel used by every forwarding method; null until Set_Appserver runs, so an
        /// earlier call fails inside its try block and surfaces as a COMException.
        /// </summary>
        private IKGnInfscWCF com;

        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer to log in again on a
        /// new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the repeated login in InicializaServer; only
        /// g_Txterror is read afterwards.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused when InicializaServer rebuilds
        /// the channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a Null variant
                // instead of an empty one.
                return retorno == null ? DBNull.Value : retorno;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler has to come
                // first for service faults to be reported here with their own message and not be
                // retried.
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // The repeated call sits outside the try block, so if it fails again, its WCF
                // exception reaches the caller unconverted.
                this.InicializaServer();
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return retorno == null ? DBNull.Value : retorno;
            }
             catch (TimeoutException ex)
            {
                this.InicializaServer();
                 object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return retorno == null ? DBNull.Value : retorno;
            }
            catch (System.Exception e)
            {
                // The exception type name is joined to the message with no separator, for example
                // "System.InvalidCastException" directly followed by the text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Spanish notice that the inactivity time was exceeded and the user must log in again;
        /// used as the text for timeouts and, in some methods, for communication errors.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes an empty string before it is sent.
            if (CommandText == null)
            {

                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            // The service takes an object array, so a non-array Params is wrapped: DBNull first
            // becomes "" and ends up as {""}, while a value such as 5 becomes {5}, and an existing
            // object[] is passed through as is.
            object[] pPara;
            if (Params is object[] && !(Params is DBNull))
            {
                pPara = (object[])Params;
            }
            else
            {
                pPara = new object[1];
                pPara[0] = Params;
            }
            try
            {
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pPara, ref OwnerData);
                // Params is reset to "" after the call, so values the service writes back into
                // pPara do not reach the COM caller.
                Params = "";
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {           
                this.InicializaServer();
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pPara, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pPara, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pPara;
            // Any non-DBNull Data is cast to object[] before the try block; a value of another
            // type raises InvalidCastException straight to the caller, without conversion to
            // COMException.
            if (!(Data is DBNull))
            {
                pPara = (object[])Data;
            }
            else
            {
                pPara = new object[1];
                pPara[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pPara);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, pPara);
            }
            catch (TimeoutException ex)
            {
                // A timeout here is not retried; the caller gets the type name followed by the
                // inactivity notice.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded as given, with no DBNull or array conversion.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // AS_Execute never reconnects; a communication failure is only reported with its
                // own message.
                throw new COMException(e.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so InicializaServer can replay this input even if the
                // login attempt itself fails.
                g_data_in = p_data_in;
                object[] pDataOUT;
                // A p_data_in that is not an object array throws InvalidCastException inside the
                // try and is reported as a COMException.
                int retorno = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {                               
                // Communication and timeout failures are not thrown: the caller gets 0, a boxed 0
                // as output and the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.Message);
            }
        }       
        
        /// <summary>
        /// Rebuilds the channel and logs in again; called only from catch blocks just before they
        /// repeat the failed call.
        /// </summary>
        private void InicializaServer()
        {
            // Uses the stored server and port; if Set_Appserver never ran, both are null.
            this.Set_Appserver(g_servidor, g_puerto);
            
            // Only a result of 1 counts as a failed login. ProgramLogin returns 0 on a
            // communication or timeout error, so a re-login that fails that way does not throw
            // here, and the caller goes on to retry.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
      

        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            // Each call builds a new channel and replaces the one in com; the stored server and
            // port let InicializaServer repeat this later.
            com = new ServiceWrapper<IKGnInfscWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }     

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pPara;
            // A DBNull input is sent as {""}; anything else is cast to object[] inside the try, so
            // a wrong type becomes a COMException carrying the type name.
            if (pDataIN is DBNull)
            {
                pPara = new object[1];
                pPara[0] = "";
            }
            else
            {
                pPara = (object[])pDataIN;
            }

            try
            {                
                object[] _pDataOUT;
                
                int retorno = com.Generic(pPara, out _pDataOUT);
                pDataOUT = _pDataOUT;               
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic does not reconnect; a communication error is reported with the
                // inactivity notice instead of its own message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, the messages put two spaces between the exception type name and
                // the text.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);              
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pDataOUT;
                // The cast of pArrPrograma is inside the try, so a non-array argument becomes a
                // COMException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;                            
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service result unchanged; a wrong input type is reported like any
                // other exception.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _pDataOUT;
                int retorno = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // As in AS_ApplyUpdates, the repeated call is not protected, so a second failure
                // reaches the caller as a WCF exception.
                this.InicializaServer();
                object[] _pDataOUT;
                int retorno = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return retorno;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                object[] _pDataOUT;
                int retorno = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return retorno;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }            
        }
        /// <summary>
        /// Disposing before Set_Appserver does nothing, because com is still null.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel has to be aborted, because Close on a faulted channel
                // throws; a channel in any other state is closed normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
