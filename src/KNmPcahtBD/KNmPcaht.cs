/*
 * Exposes a session-based WCF service channel as a COM object, so COM clients can reach the
 * data-provider (AS_) operations and the program operations through one instance. Set_Appserver
 * stores the address and opens the channel in com, which every other method needs first;
 * ProgramLogin then logs the session in and keeps its input. Each call forwards to com, turning
 * variant arguments into object[] and service errors into COMException. On a communication failure
 * some methods reconnect through InicializaServer and repeat the call once; Dispose closes or
 * aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmPcahtBD
{
    /// <summary>
    /// AutoDual exposes the class's own public members to COM as a dual interface, and the ProgId
    /// lets late-bound clients create it by name; the GUID must stay fixed for registered clients
    /// to find the class.
    /// </summary>
    [ComVisible(true), Guid("31444787-D989-4A89-A806-20842EA38955"), ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPcahtBD.KNmPcaht")]

    public class KNmPcaht : IKNmPcaht, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed text appended after an exception type name when a timeout, or in some methods a
        /// communication failure, is turned into a COMException.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The service channel, null until Set_Appserver runs. A call made before that dereferences
        /// null inside its try block and reaches the caller as a COMException naming
        /// NullReferenceException.
        /// </summary>
        private AppServerBridge.ServiceReference.IAppServerService com;

        /// <summary>
        /// Login input kept by ProgramLogin so that InicializaServer can send it again on a new
        /// channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login in InicializaServer.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Written by the replayed login and read right after it.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// The server and service name from the last Set_Appserver call, kept so InicializaServer
        /// can build a fresh channel with them.
        /// </summary>
        private string g_server;
        private string g_serviceName;

        /// <summary>
        /// Creates no channel; Set_Appserver must be called before any service method.
        /// </summary>
        public KNmPcaht()
        {

        }

        /// <summary>
        /// Reconnects and logs in again with the stored arguments. The service contract requires a
        /// session, so a new channel must be logged in before calls are replayed on it. A return of
        /// 1 is raised as a COMException carrying the server's error text, or the communication or
        /// timeout error's text when the login itself fails.
        /// </summary>
        private void InicializaServer()
        {

            // Rebuilding from g_server and g_serviceName reconnects to the address the caller
            // chose last.
            Set_Appserver(g_server, g_serviceName);
            // ProgramLogin stores g_data_in back into itself, so the saved input stays the same
            // across repeated reconnects. A fault during this login is already a COMException when
            // it leaves ProgramLogin and propagates as is.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Builds a new channel to the service on the server and replaces the current one. The
        /// previous channel is aborted here.
        /// </summary>
        public void Set_Appserver(string server, string serviceName)
        {
            // Stored before the channel is built, so a later reconnect targets this address even
            // if building the wrapper then throws.
            g_server = server;
            g_serviceName = serviceName;

            KactusDiscovery.ServiceWrapper<AppServerBridge.ServiceReference.IAppServerService> 
			wrapper = new KactusDiscovery.ServiceWrapper<AppServerBridge.ServiceReference.IAppServerService>(server, serviceName);

            // Abort does not wait for a graceful close, which a channel that has just failed may
            // be unable to complete.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // From here every call goes through the new channel, whose session is not logged in
            // until ProgramLogin runs on it.
            com = wrapper.Channel;
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }

        #region IAppServer Members

        /// <summary>
        /// Sends the change packet to the named provider. A communication failure or timeout leads
        /// to one reconnect and one repeat of the same call. Anything raised by that reconnect or
        /// repeat leaves this method unwrapped, because an exception thrown inside a catch block is
        /// not handled by its sibling catch clauses.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant rather than an empty one.
                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }

            }
            catch (FaultException Fex)
            {
                // Faults carry the server's own message, passed on without the type name that the
                // other branches prepend.
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (TimeoutException TOex)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }


        /// <summary>
        /// Normalises the variant arguments into what the service contract accepts before calling:
        /// a null CommandText becomes an empty string, and Params is always sent as an object[]. A
        /// communication failure or timeout leads to a reconnect and one repeat.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            if (CommandText == null)
            {
                CommandText = "";
            }
            // Example: a DBNull Params becomes "" here and then the one-element array {""} below;
            // a scalar 5 becomes {5}; an array is sent as it is.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] Par;
            if (Params is Object[])
            {
                Par = (object[])Params;
            }
            else
            {
                Par = new object[1];
                Par[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Par, ref OwnerData);
                // After each successful call the caller's Params is set to an empty string, so
                // values the service writes back into Par do not reach the caller; OwnerData and
                // RecsOut do.
                Params = "";
                return result;
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                // The repeat sends the same Par and OwnerData on the rebuilt, logged-in channel.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Par, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException TOex)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Par, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// The cast runs before the try block. A Data that is neither DBNull nor object[] therefore
        /// throws InvalidCastException directly instead of a COMException, and a null Data is sent
        /// as null.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Dat;
            if (!(Data is System.DBNull))
            {
                Dat = (object[])Data;
            }
            else
            {
                // DBNull is replaced by the one-element array {""}, so the service always gets an
                // array.
                Dat = new object[1];
                Dat[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Dat);
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Dat);
            }
            catch (TimeoutException TOex)
            {
                // Unlike communication failures, timeouts here are not retried; the caller gets
                // the exception type name joined to the fixed Message text.
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }


        /// <summary>
        /// Uses the same pattern as AS_DataRequest: a reconnect and one repeat on a communication
        /// failure, and no repeat on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }


        /// <summary>
        /// Reconnects and repeats once only on a communication failure; OwnerData is passed by
        /// reference both times.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Row and RequestType are forwarded unchanged; error handling matches AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, this one never reconnects. A communication failure and a
        /// timeout both become a COMException, the first carrying only the exception's message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.Message);
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        #endregion

        /// <summary>
        /// Stores the login input before calling, so a later reconnect can replay it. p_data_in
        /// must be an object[]. On a communication failure or timeout it returns 1 with the
        /// exception text in p_txtError instead of throwing.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {

                // Stored before the cast, so even input that fails the cast becomes the input that
                // InicializaServer replays.
                g_data_in = p_data_in;
                object[] Dato = (object[])p_data_in;
                object[] pDataOUT;
                int i = com.ProgramLogin(Dato, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return i;

            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                // Returns 1, the value InicializaServer treats as a failed login, so a lost
                // connection looks like a refused login; p_data_out here is a boxed 0, not an
                // array.
                p_data_out = 0;
                p_txtError = CEx.Message;
                return 1;
            }
            catch (TimeoutException TOex)
            {
                p_data_out = 0;
                p_txtError = TOex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                // Other errors, including an InvalidCastException from input that is not an array,
                // become a COMException with only the message and no type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as {""}; any other input must be an object[], and that cast runs
        /// before the try block. No reconnect is attempted: a communication failure or timeout is
        /// reported with the fixed Message text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] Dato;
            if (pDataIN is System.DBNull)
            {
                Dato = new object[1];
                Dato[0] = "";
            }
            else
            {
                Dato = (object[])pDataIN;
            }

            try
            {
                object[] pDataOUTIN;
                int i = com.Generic(Dato, out pDataOUTIN);
                pDataOUT = pDataOUTIN;
                return i;
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + Message);
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Neither this method nor the following ones up to EjecutarSQL reconnect. Each wraps
        /// communication failures and timeouts as the type name, two spaces and the fixed Message
        /// text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so a pArrPrograma that is not an array becomes
                // a COMException naming InvalidCastException; null is passed through as null.
                object[] Programa = (object[])pArrPrograma;
                object[] pDataOUTIN;
                com.BuscarPathProgramaArreglo(Programa, pStParams, pStTipUsua, pStCodUsua, out pDataOUTIN);
                pDataOUT = pDataOUTIN;
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // Handles the cast the same way as BuscarPathProgramaArreglo and returns the
                // service's integer result unchanged.
                object[] Dato = (object[])pDataIN;
                return com.GenerarRMT(Dato);
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // Returns nothing, so success shows only as the absence of an exception.
                object[] Dato = (object[])pDataIN;
                com.AsignaEmpresa(Dato);
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                throw new System.Runtime.InteropServices.COMException(CEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TOex)
            {
                throw new System.Runtime.InteropServices.COMException(TOex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and repeats once on a communication failure or timeout, casting pDataIN again
        /// in each branch; an error from the repeat leaves the method unwrapped.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] Dato = (object[])pDataIN;
                Object[] pDataOUTIN;
                // On success pStError holds only what the service returned; this wrapper adds
                // nothing to it.
                int i = com.EjecutarSQL(Dato, out pDataOUTIN, out pStError);
                pDataOUT = pDataOUTIN;
                return i;
            }
            catch (FaultException Fex)
            {
                throw new System.Runtime.InteropServices.COMException(Fex.Message);
            }
            catch (CommunicationException CEx)
            {
                InicializaServer();
                Object[] Dato = (object[])pDataIN;
                Object[] pDataOUTIN;
                int i = com.EjecutarSQL(Dato, out pDataOUTIN, out pStError);
                pDataOUT = pDataOUTIN;
                return i;
            }
            catch (TimeoutException TOex)
            {
                InicializaServer();
                Object[] Dato = (object[])pDataIN;
                Object[] pDataOUTIN;
                int i = com.EjecutarSQL(Dato, out pDataOUTIN, out pStError);
                pDataOUT = pDataOUTIN;
                return i;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A faulted channel is aborted because calling Close on a faulted WCF channel throws; any
        /// other channel is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();

                }
                else
                {
                    ((ICommunicationObject)this.com).Close();
                }
            }

        }
    }

}
