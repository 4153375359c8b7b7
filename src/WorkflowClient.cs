/*
 * Exposes a COM object that forwards each call to a WCF channel held in com, converting COM-side
 * values into the object arrays the contract expects where needed. Set_Appserver must run first to
 * build the channel. ProgramLogin records its input so that the session can be re-established
 * later. In every forwarding method except ProgramLogin, a CommunicationException triggers
 * InicializaServer, which rebuilds the channel from the stored server and port and replays the
 * stored login; the call is then retried once. Other failures are rethrown as COMException for the
 * COM caller.
 */
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Kactus.WorkflowBridge.ServiceReference;
namespace Kactus.WorkflowBridge
{
    /// <summary>
    /// AutoDual exposes the public members through a dual interface whose layout follows member
    /// order, so adding or reordering public members changes what early-bound COM clients see.
    /// </summary>
    [Guid("048BF4A7-C91A-44A5-A779-EFF1002EA286")]
    [ProgId("KWfNtdocBD.KWfNtdoc")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class WorkflowClient : IKWfNtdoc, Midas.IAppServer, IDisposable
    {
        #region Instancias

        /// <summary>
        /// Channel returned by ServiceWrapper. The code casts it to IClientChannel for Abort, Close
        /// and State, so it must also implement that interface. It stays null until Set_Appserver
        /// runs; until then every call throws NullReferenceException, which the general catch turns
        /// into a COMException.
        /// </summary>
        private IKWfNtdocWCF com;

        #endregion

        #region Variables Locales

        /// <summary>
        /// Last login input, kept by ProgramLogin so that InicializaServer can repeat the same
        /// login on a new channel. It is null if no login has happened yet.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the outputs of a replayed login. g_Txterror becomes the COMException
        /// message when that login returns non-zero.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Stored by Set_Appserver and reused by InicializaServer to rebuild the channel against
        /// the same endpoint.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// On timeouts this text is appended directly after the exception type name with no
        /// separator, so the message reads System.TimeoutException immediately followed by this
        /// text.
        /// </summary>
        private string Message = "Su Sesión ha expirado, por favor ingrese nuevamente";

        #endregion

        #region Constructor - Destructor

        public WorkflowClient()
        {
        }

        #endregion

        #region Metodos Privados

        /// <summary>
        /// Re-establishes the session after a communication failure: it rebuilds the channel, then
        /// repeats the stored login. A non-zero login result throws a COMException carrying the
        /// server's error text. Because this runs inside a catch block, that exception reaches the
        /// original caller without being wrapped again.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_puerto);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// The values are stored before the channel is built, so a later reconnect can rebuild it
        /// the same way. Each call aborts and replaces the current channel.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            this.g_servidor = servidor;
            this.g_puerto = puerto;

            // Abort is used rather than Close because Close throws on a faulted channel.
            // InicializaServer calls this method after a communication failure, when the old
            // channel may be faulted.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKWfNtdocWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the channel gracefully where possible. Close throws on a faulted channel, so a
        /// channel in that state is aborted instead.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else ((IClientChannel)com).Close();
            }
        }

        #endregion

        #region Metodos IAppServer

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object kreturn;
            try
            {
                kreturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, so the COM caller receives a Null
                // variant instead of an empty one.
                if (kreturn == null)
                    return DBNull.Value;
                else return kreturn;
            }
            catch (FaultException ex)
            {
                // FaultException is caught before CommunicationException because it derives from
                // it. A service-side fault therefore keeps its own message and is not retried.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnect and retry once. The sibling catch clauses do not see an exception
                // thrown by InicializaServer or by the retried call, so it reaches the COM caller
                // as the raw WCF or COM exception.
                InicializaServer();

                kreturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (kreturn == null)
                    return DBNull.Value;
                else return kreturn;
            }
            catch (System.TimeoutException ex)
            {
                // Timeouts are not retried; the caller gets the exception type name followed by
                // the session-expired text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped with its type name prefixed to the message. This
                // includes the NullReferenceException raised when Set_Appserver has not run.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] GetRecPara;
            object kreturn;

            // The WCF call receives an empty string instead of null command text.
            if (CommandText == null) CommandText = "";

            // A DBNull parameter becomes an empty string. That string is not an array, so it is
            // wrapped below and the service receives {""}.
            if (Params is DBNull) Params = "";

            // An array is passed as is. Any other value, including null, is wrapped in a
            // one-element array: Params = 5 gives {5}, and null gives {null}.
            if ((Params is object[]) && !(Params is DBNull))
                GetRecPara = (object[])Params;
            else
            {
                GetRecPara = new object[1];
                GetRecPara[0] = Params;
            }

            try
            {
                kreturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref GetRecPara, ref OwnerData);
                // The caller's Params is reset to an empty string after the call; values the
                // service writes into GetRecPara are not copied back to it.
                Params = "";

                return kreturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                // The retry reuses the GetRecPara array that was built before the first attempt.
                kreturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref GetRecPara, ref OwnerData);
                Params = "";

                return kreturn;
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param;

            // DBNull is sent as {""}. Any other value must already be an object array. This cast
            // runs before the try, so a wrong type throws InvalidCastException straight to the
            // caller instead of a COMException.
            if (Data is DBNull)
            {
                param = new object[1];
                param[0] = "";
            }
            else param = (object[])Data;

            try
            {
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, param);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // No argument conversion is needed here, and the result is returned unchanged,
                // null included.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so it ends up holding whatever the service
                // returns, whether on the first attempt or the retry.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded as a plain object, unlike Data and Params elsewhere, which are
                // converted to arrays first.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData are forwarded by reference without conversion, unlike the
                // array wrapping done in AS_GetRecords.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region Metodos VarMae

        /// <summary>
        /// Unlike the other methods, this one never reconnects, because InicializaServer itself
        /// calls ProgramLogin. Every exception becomes a COMException carrying only the original
        /// message, without the type name. The return code passes through unchanged, and
        /// InicializaServer treats any non-zero value as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the service call, so a later InicializaServer replays this input
                // even if this attempt fails.
                g_data_in = p_data_in;
                object[] Data_Out;

                // p_data_in must be an object array or null; any other type throws
                // InvalidCastException, which the last catch turns into a COMException.
                int iData = com.ProgramLogin((object[])p_data_in, out Data_Out, out p_txtError);

                p_data_out = Data_Out;

                return iData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        #endregion

        #region IKWfNtdoc Members

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] texto;
            object[] resultado;

            // DBNull handling matches AS_DataRequest: DBNull becomes {""}, and a value that is not
            // an array fails the cast outside the try, unwrapped.
            if (pDataIN is DBNull)
            {
                texto = new object[1];
                texto[0] = "";
            }
            else texto = (object[])pDataIN;

            try
            {
                int iret = com.Generic(texto, out resultado);
                pDataOUT = resultado;

                return iret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                int iret = com.Generic(texto, out resultado );
                pDataOUT = resultado;

                return iret;
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKWfNtdoc Members

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The DateTime comes straight from the service. After a communication failure the
                // date is read again on the new channel.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                return com.BuscarFechaServidor();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKWfNtdoc Members

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // This call returns nothing, so only an exception tells the caller that the update
                // did not happen.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKWfNtdoc Members

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] programas;
            object[] paths;
            try
            {
                // The cast sits inside the try, so a pArrPrograma that is not an array ends in the
                // general catch as a COMException naming InvalidCastException.
                programas = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(programas, pStParams, pStTipUsua, pStCodUsua, out paths);
                pDataOUT = paths;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                // The cast is repeated here because programas is not definitely assigned on this path.
                programas = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(programas, pStParams, pStTipUsua, pStCodUsua, out paths);
                pDataOUT = paths;
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKWfNtdoc Members

        public int GenerarRMT(object pDataIN)
        {
            object[] pArrGenRMT;
            int iret;

            try
            {
                pArrGenRMT = (object[])pDataIN;
                iret = com.GenerarRMT(pArrGenRMT);

                return iret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                // This cast cannot fail on the retry path: a failing cast would have gone to the
                // general catch before reaching the service call.
                pArrGenRMT = (object[])pDataIN;
                iret = com.GenerarRMT(pArrGenRMT);

                return iret;
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKWfNtdoc Members

        public void AsignaEmpresa(object pDataIN)
        {
            object[] pArrEmpresa;

            try
            {
                pArrEmpresa = (object[])pDataIN;
                // No result comes back; as with ActualizarSalidas, only an exception signals a
                // failure.
                com.AsignaEmpresa(pArrEmpresa);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                pArrEmpresa = (object[])pDataIN;
                com.AsignaEmpresa(pArrEmpresa);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKWfNtdoc Members


        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] TextosIN;
            object[] Resultado;
            int iret;

            try
            {
                TextosIN = (object[])pDataIN;
                // pStError is filled by the service and returned as an out value rather than
                // raised as an exception, so the caller must read it together with the return
                // code.
                iret = com.EjecutarSQL(TextosIN, out Resultado, out pStError);
                pDataOUT = Resultado;

                return iret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                TextosIN = (object[])pDataIN;
                iret = com.EjecutarSQL(TextosIN, out Resultado, out pStError);
                pDataOUT = Resultado;

                return iret;
            }
            catch (System.TimeoutException ex)
            {
                // As in the other methods, a timeout is reported with the session-expired text
                // rather than retried.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion
    }
}
