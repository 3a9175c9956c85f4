/*
 * Exposes a session-based WCF demand service to COM clients through a registered COM class that
 * forwards each call over one shared channel and converts results and errors for COM.
 * Set_Appserver must run first to build the channel, and ProgramLogin should follow, because its
 * input is kept for replaying the login later. On a communication error or timeout, some methods
 * rebuild the channel through InicializaServer, log in again with the stored data and retry once;
 * the others turn these failures into COMException text. Dispose closes the channel, or aborts it
 * when it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmDemanBD.ServiceReference;

namespace KNmDemanBD
{
    /// <summary>
    /// The class is registered with an auto-dual class interface, a fixed class GUID and a ProgId,
    /// so COM clients can create it by either identifier. Clients registered against the current
    /// values stop finding it if these change.
    /// </summary>
    [ComVisible(true)]
    [Guid("B26C892F-9D98-4D0B-A123-D80B237C9A94"),
    ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmDemanBD.KNmDeman")]
    public class KNmDeman : IKNmDeman, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Shared by every forwarded call. It is null until Set_Appserver runs and is replaced on
        /// each reconnection.
        /// </summary>
        IDemandService channel;
        /// <summary>
        /// Appended to the exception type name when a timeout or communication error is reported
        /// instead of retried; the Spanish text reaches COM callers unchanged.
        /// </summary>
        readonly string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the latest ProgramLogin call, kept so InicializaServer can replay the same
        /// login after rebuilding the channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Written by the replayed login in InicializaServer. The error text becomes the
        /// COMException message when that login does not return 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        public KNmDeman() { }

        /// <summary>
        /// Forwards an update delta and returns the service's result, passing ErrorCount and
        /// OwnerData through. A communication error or timeout triggers one reconnect, re-login and
        /// retry, and exceptions from that retry are not caught here.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller receives a null
                // variant rather than an empty one.
                return obj == null ? System.DBNull.Value : obj;
            }
            catch (FaultException ex)
            {
                // FaultException must be caught before CommunicationException because it derives
                // from it. A service fault reaches COM with only its message and is never retried.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The channel is rebuilt and the stored login replayed before the single retry. If
                // the re-login fails, its COMException propagates and the call is not retried.
                InicializaServer();
                object obj = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return obj == null ? System.DBNull.Value : obj;
            }
            catch (System.TimeoutException)
            {
                // In WCF, TimeoutException does not derive from CommunicationException, so it
                // needs its own branch to get the same reconnect and retry.
                InicializaServer();
                object obj = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return obj == null ? System.DBNull.Value : obj;
            }
            catch (Exception ex)
            {
                // Any other exception becomes a COMException whose message is the full type name
                // followed directly by the exception message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches records from a named provider. A null CommandText becomes an empty string, and a
        /// DBNull Params becomes an empty string before being wrapped; reconnect and retry work as
        /// in AS_ApplyUpdates.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            if (Params is System.DBNull) { Params = ""; }
            // A single non-array parameter is wrapped in a one-element array, because the contract
            // takes object[].
            object[] l_params = Params is object[] ? (object[])Params : new object[] { Params };
            try
            {
                object obj = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params, ref OwnerData);
                // After a successful call, the caller's Params is replaced by an empty string, so
                // values the service sends back through l_params are not returned to COM.
                Params = "";
                return obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object obj = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object obj = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull data becomes a one-element array holding an empty string. Any other value
            // must already be an object[], or the cast throws before the try block and escapes the
            // COM error mapping below.
            object[] l_data = !(Data is System.DBNull) ? (object[])Data : new object[] { "" };
            try
            {
                return channel.AS_DataRequest(ProviderName, l_data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Only communication errors are reconnected and retried here. A timeout is
                // reported with the inactivity message instead.
                return channel.AS_DataRequest(ProviderName, l_data);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the provider names offered by the service, with the same
        /// reconnect-once-on-communication-error handling as AS_DataRequest.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference, so the service's value comes back to the caller; error
        /// handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as a plain object, without the DBNull or array conversion that the data
        /// methods apply.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs a provider command with no reconnect. Communication errors are raised to COM with
        /// only their message, and timeouts with the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in over the channel and returns the service's result code; p_data_in must be an
        /// object[]. Communication errors and timeouts are not thrown: they return 0, with
        /// p_data_out set to the integer 0 and the message in p_txtError, which InicializaServer
        /// sees as a failed re-login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so a later reconnect replays this login even if this
                // attempt fails.
                g_data_in = p_data_in;
                int l_result = channel.ProgramLogin((object[])p_data_in, out object[] l_data_out, out p_txtError);
                p_data_out = l_data_out;
                return l_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull input becomes a one-element array holding an empty string, and anything else
            // must be an object[]. Communication errors and timeouts are reported with the
            // inactivity message, not retried.
            object[] l_entrada = pDataIN is System.DBNull ? new object[] { "" } : (object[])pDataIN;
            try
            {
                int l_result = channel.Generic(l_entrada, out object[] l_data_out);
                pDataOUT = l_data_out;
                return l_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// From here on, only EjecutarSQL retries after a communication error or timeout. Messages
        /// join the type name and text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts pArrPrograma to object[] and returns the service's array through pDataOUT; the
        /// three string arguments pass through unchanged.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                channel.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out object[] l_data_out);
                pDataOUT = l_data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result as it is; no result code is interpreted here.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return channel.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                channel.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result code, output array and error text. Unlike its neighbours,
        /// it reconnects, logs in again and retries once on a communication error or timeout, and
        /// exceptions from that retry propagate unwrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                int l_result = channel.EjecutarSQL((object[])pDataIN, out object[] l_data_out, out pStError);
                pDataOUT = l_data_out;
                return l_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                int l_result = channel.EjecutarSQL((object[])pDataIN, out object[] l_data_out, out pStError);
                pDataOUT = l_data_out;
                return l_result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                int l_result = channel.EjecutarSQL((object[])pDataIN, out object[] l_data_out, out pStError);
                pDataOUT = l_data_out;
                return l_result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same shape as EjecutarSQL but without the retry: communication errors and timeouts
        /// become COMExceptions carrying the inactivity message.
        /// </summary>
        public int DiviPol(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                int l_result = channel.DiviPol((object[])pDataIn, out object[] l_data_out, out pStError);
                pDataOut = l_data_out;
                return l_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the host and port stored by the last Set_Appserver call, then
        /// replays the stored login on it. Because ProgramLogin turns communication errors into
        /// result 0, an unreachable server surfaces here as a COMException carrying that error's
        /// message, and callers retry their operation only after this returns.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // Any ProgramLogin result other than 1 counts as a failed re-login here. The service's
            // error text is raised as a COM error, so the retried call never runs on a channel that
            // is not logged in.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        /// <summary>
        /// The two values from the last Set_Appserver call, reused by InicializaServer to
        /// reconnect.
        /// </summary>
        string g_host;
        string g_port;
        /// <summary>
        /// Records both values for reconnection and replaces the channel with one built from them.
        /// The service contract requires sessions, so each new channel is a new session, which is
        /// why InicializaServer logs in again after calling this.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            // The previous channel, often faulted, is aborted before it is replaced. Every call
            // needs a channel set by this method first, otherwise channel is null.
            if (channel != null)
                ((IClientChannel)channel).Abort();
            channel = new ServiceWrapper<IDemandService>(valueA, valueB).Channel;

        }

        /// <summary>
        /// Closes the channel normally but aborts it when it is faulted, since Close on a faulted
        /// WCF channel throws. A null channel, when Set_Appserver never ran, is skipped.
        /// </summary>
        public void Dispose()
        {
            if (channel != null)
            {
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                    ((IClientChannel)channel).Abort();
                else
                    ((IClientChannel)channel).Close();
            }

        }

    }
}
