/*
 * KBpMarak is a COM-registered class that forwards each operation to a WCF channel of type
 * IKBpMarakWCF and turns WCF failures into COMException. Set_Appserver must run first, because it
 * creates the channel and records the server and port. ProgramLogin records its input so that
 * InicializaServer can later rebuild the channel and log in again with the same data. On a
 * CommunicationException several methods reconnect and retry once. Timeouts are handled per
 * method: they are retried, or the channel is rebuilt and an error is thrown, or an error is
 * simply thrown. Dispose closes or aborts whichever channel is current.
 */
using KactusDiscovery;
using KBpMarakBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KBpMarakBD
{
    [Guid("BB58A33C-A60E-4F85-AD68-78F082066FF6")]
    [ProgId("KBpMarakBD.KBpMarak")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KBpMarak : IKBpMarak, IAppServer, IDisposable
    {
        #region defines
        /// <summary>
        /// Null until Set_Appserver runs, so any operation called earlier fails with a COMException
        /// that wraps a NullReferenceException. Replaced, not reused, on every reconnect.
        /// </summary>
        private IKBpMarakWCF com;
        
        /// <summary>
        /// Error text written by the replayed login in InicializaServer, and used as the message
        /// when that login fails.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// g_data_in holds the input of the latest ProgramLogin call and is replayed on reconnect.
        /// g_data_out receives the replayed login's output and is only inspected there.
        /// </summary>
        object g_data_in, g_data_out;

        /// <summary>
        /// Written by Set_Appserver so that InicializaServer can rebuild the channel to the same
        /// endpoint.
        /// </summary>
        string g_servidor, g_puerto;
        #endregion 

        /// <summary>
        /// Follows the exception's full type name in timeout and communication errors, with no
        /// separator in the IAppServer methods and with two spaces in most of the Metodos region.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region IAppServer Interface
        /// <summary>
        /// A null server result becomes DBNull.Value, so the COM caller receives a null variant
        /// instead of an empty object. An exception raised by the retry inside the catch clause is
        /// not caught by the later clauses and reaches the caller unwrapped.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object returnValue;

            // FaultException derives from CommunicationException, so its clause has to come first.
            // A fault means the server did answer, so its message is passed on without
            // reconnecting.
            try
            {
                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return (returnValue == null)
                    ? DBNull.Value
                    : returnValue;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // If the replayed login fails, InicializaServer throws its own COMException and
                // the retry below never runs.
                InicializaServer();

                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (returnValue == null) ? DBNull.Value : returnValue;
            }
            catch (TimeoutException e)
            {
                // After a timeout the first call may have reached the server, so the channel is
                // rebuilt but the delta is not sent again: it could be applied twice.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Params is normalised to an object[], because the WCF contract takes an array. An
        /// object[] passes through as it is, DBNull becomes {""}, null becomes {null}, and any
        /// other value v becomes {v}. A null CommandText is sent as an empty string.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            object returnValue;
            object[] tempParam;

            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            if (Params is object[] && !(Params is DBNull))
            {
                tempParam = (object[])Params;
            }
            else
            {
                tempParam = new object[1];
                tempParam[0] = Params;
            }

            try
            {
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tempParam, ref OwnerData);
                // The array that the server may have changed through ref is not copied back, and
                // the caller's Params always comes back as an empty string.
                Params = "";
                return returnValue;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tempParam, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here rebuilds the channel and repeats the read
                // once, with the same normalised parameters.
                InicializaServer();
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tempParam, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as {""}. Any other value is cast to object[] before the try, so a
        /// non-array input throws InvalidCastException straight to the caller, without the
        /// COMException wrapping.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, object Data)
        {
            object[] tempParam;

            if (!(Data is DBNull))
            {
                tempParam = (object[])Data;
            }
            else
            {
                tempParam = new object[1];
                tempParam[0] = "";
            }

            try
            {
                 return com.AS_DataRequest(ProviderName, tempParam);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, tempParam);
            }
            catch (TimeoutException e)
            {
                // A timeout neither rebuilds the channel nor retries, so the next call still uses
                // the current channel.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same handling as AS_DataRequest: one reconnect and retry on a communication error, and a
        /// plain COMException on a timeout.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by ref, so any value the server returns in it reaches the COM
        /// caller, on the retry as well.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return (com.AS_GetParams(ProviderName, ref OwnerData));
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return (com.AS_GetParams(ProviderName, ref OwnerData));
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same reconnect-and-retry-once pattern as AS_GetParams; Row goes to the server untouched.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                // El parametro row se recibe como object en lugar de object[].
                return (com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData));
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return (com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData));
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// No reconnect at all: a communication error is thrown as a COMException carrying only its
        /// own message, and the channel is kept.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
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
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// COM activation needs a public parameterless constructor; the channel is created later by
        /// Set_Appserver, not here.
        /// </summary>
        public KBpMarak() { }

        /// <summary>
        /// Rebuilds the channel with the last server and port, then replays the last ProgramLogin
        /// input. A login result of 1 is treated as a failure, as is an integer out value. For
        /// example, a CommunicationException in ProgramLogin sets g_data_out to the boxed 0, so
        /// this method throws a COMException carrying that exception's message.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_puerto);

            // ProgramLogin reports a communication error or timeout as 0 with out data 0, so that
            // failure is thrown too and no retry goes ahead on a broken channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Replaces the channel and aborts the old one. The two values are kept so
        /// InicializaServer can reconnect with them.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            // The endpoint is stored before the channel is built, so even if building fails, a
            // later reconnect targets the new server and port.
            g_servidor = servidor;
            g_puerto = puerto;
            IKBpMarakWCF anterior = com;
            // The new channel is created before the old one is released; if ServiceWrapper throws,
            // com still holds the previous channel.
            com = new ServiceWrapper<IKBpMarakWCF>(servidor, puerto).Channel;
            // WCF channel proxies implement IClientChannel. Abort drops the old session at once,
            // without waiting for a graceful close.
            if (anterior != null) ((IClientChannel)anterior).Abort();
        }

        #region Metodos
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even an input that fails is what
                // InicializaServer replays later.
                g_data_in = p_data_in;

                object[] data_in;
                data_in = (object[])p_data_in;
                object[] data_out;

                // Returns whatever the server returns; only InicializaServer interprets the value
                // 1 as a failed login.
                int returnValue = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return returnValue;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication failures and timeouts are not thrown. The method returns 0, sets
                // the out data to the integer 0 and puts the message in p_txtError. Callers, and
                // InicializaServer, must check for these.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                // A non-array input lands here as InvalidCastException, and only its message is
                // kept, without the type name.
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datain;

            // DBNull is sent as {""}. Other values are cast outside the try, so a non-array input
            // throws InvalidCastException unwrapped.
            if (pDataIN is System.DBNull)
            {
                datain = new object[1];
                datain[0] = "";
            }
            else
            {
                datain = (object[])pDataIN;
            }
            try
            {

                object[] dataout;
                int returnValue = com.Generic(datain, out dataout);
                pDataOUT = dataout;

                return returnValue;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic never reconnects: a communication error only reports the inactivity text
                // and leaves the current channel in place.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Like the remaining methods up to EjecutarSQL, this never reconnects; every failure
        /// becomes a COMException, with two spaces between the type name and the text.
        /// </summary>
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
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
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
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array pArrPrograma becomes a COMException naming
        /// InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] programa;
                programa = (object[])pArrPrograma;

                object[] dataout;
                com.BuscarPathProgramaArreglo(programa, pStParams, pStTipUsua, pStCodUsua, out dataout);
                pDataOUT = dataout;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's integer unchanged; the input is cast to object[] inside the try.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] datain;
                datain = (object[])pDataIN;

                return com.GenerarRMT(datain);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// No result comes back; a failure is visible only as a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] datain;
                datain = (object[])pDataIN;
                com.AsignaEmpresa(datain);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// On a communication error the channel is rebuilt and the statement is sent once more; a
        /// failure in that second attempt is not caught here.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] datain;
                datain = (object[])pDataIN;
                object[] dataout;
                int returnValue = com.EjecutarSQL(datain, out dataout, out pStError);
                pDataOUT = dataout;

                return returnValue;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] datain;
                // The array is cast again because the variables declared in the try block are out
                // of scope in the catch clause.
                datain = (object[])pDataIN;
                object[] dataout;
                int returnValue = com.EjecutarSQL(datain, out dataout, out pStError);
                pDataOUT = dataout;

                return returnValue;
            }
            catch (TimeoutException e)
            {
                // The statement may already have run on the server, so it is not sent again.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion Metodos

        #region Metodos para desechar objetos utilizados
        /// <summary>
        /// Only the most recent channel is closed; channels replaced by earlier Set_Appserver calls
        /// were already aborted there.
        /// </summary>
        public void Dispose()
        {
            // Closing a faulted WCF channel throws, so a faulted channel is aborted and any other
            // channel is closed normally.
            if(com != null)
            {
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        void OnChannelFaulted(Object sender, EventArgs e) { }
        #endregion
    }
}
