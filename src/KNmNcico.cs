/*
 * Exposes a COM class that forwards each call, whether an IAppServer provider request or a custom
 * operation, to a session-based WCF channel of IKNmNcicoWCF. It converts variant-style object
 * arguments to object[] and back. Set_Appserver must run first: it builds the channel and stores
 * the two endpoint values. ProgramLogin stores its input, so InicializaServer can rebuild the
 * channel and replay the login. Several methods respond to a CommunicationException by calling
 * InicializaServer and retrying once. Other failures surface as COMException, whose text is the
 * exception type name followed by either the inactivity message or the exception's own message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KNmNcicoBD.ServiceReference;

namespace KNmNcicoBD
{
    /// <summary>
    /// COM-facing contract for the custom operations. Its fixed Guid lets existing COM clients bind
    /// to it, so changing a signature or the member order changes the dual interface those clients
    /// see.
    /// </summary>
    [Guid("17B172EB-BC7F-4295-9912-8A8CED805CDF"), ComVisible(true)]
    public interface IKNmNcico
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }

    /// <summary>
    /// Implements both the custom interface and the IAppServer provider calls on one object. One
    /// instance holds one channel plus the state needed to reconnect it, so all calls on an
    /// instance share that session.
    /// </summary>
    [Guid("095C3DC7-2EE7-4B0F-BFEE-1FB69BC3763D"), ProgId("KNmNcicoBD.KNmNcico"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class KNmNcico : IKNmNcico, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. A call made before then throws NullReferenceException
        /// inside the try, which the general catch turns into a COMException beginning with
        /// "System.NullReferenceException".
        /// </summary>
        private IKNmNcicoWCF com;
        /// <summary>
        /// Appended straight after the exception type name. In the AS_ methods there is no
        /// separator, so a timeout yields "System.TimeoutExceptionEl tiempo…". The other methods
        /// insert two spaces between the name and the text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #region variablesglobales
        /// <summary>
        /// Set by ProgramLogin on every call, and replayed by InicializaServer as the login input
        /// when reconnecting.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the outputs of the replayed login. Only g_Txterror is read afterwards, when the
        /// replay returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint values kept by Set_Appserver, so InicializaServer can rebuild the channel
        /// without the caller.
        /// </summary>
        string g_valueA;
        string g_valueB;
#endregion variablesglobales
        #region IAppServer Members
        /// <summary>
        /// Retries once on a CommunicationException, after reconnecting. An exception thrown by the
        /// retry leaves the method unwrapped, because the later catch clauses cover only the try
        /// block.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object mensaje;
            try
            {
                mensaje = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM client receives a Null variant
                // rather than an empty one.
                if (mensaje == null)
                    return DBNull.Value;
                return mensaje;
            }
           
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                mensaje = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (mensaje == null)
                    return DBNull.Value;
                return mensaje;
            }
            catch (TimeoutException te)
            {
                // The server may have applied the delta already, so it is not sent again.
                InicializaServer();
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            Object vrecords;
            // Normalises COM inputs before the call. A null CommandText becomes "", and a DBNull
            // Params becomes "", which is then wrapped as {""}. A scalar Params such as 5 is sent
            // as {5}, while an array is passed through unchanged.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] ParamsX;
            if (Params is object[])
                ParamsX = (object[])Params;
            else
            {
                ParamsX = new object[1];
                ParamsX[0] = Params;
            }
            try
            {
                vrecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsX, ref OwnerData);
                // Params is reset to "" after the call, so any change the server makes to ParamsX
                // through the ref argument never reaches the COM caller.
                Params = "";
                return vrecords;
            }
            catch (FaultException fe)
            { 
                throw new COMException(fe.Message); 
            }
            catch (CommunicationException)
            {
                InicializaServer();
                vrecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsX, ref OwnerData);
                Params = "";
                return vrecords;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and repeats the read as well.
                InicializaServer();
                vrecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsX, ref OwnerData);
                Params = "";
                return vrecords;
            }
            catch (Exception ex)
            { 
                throw new COMException(ex.GetType().FullName + ex.Message); 
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ParamsX;
            // Any value other than DBNull is cast directly, and the cast sits outside the try. A
            // non-array argument therefore escapes as a raw InvalidCastException, while null is
            // cast to null and sent on. DBNull becomes {""}.
            if (!(Data is System.DBNull))
                ParamsX = (object[])Data;
            else
            {
                ParamsX = new object[1];
                ParamsX[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, ParamsX);
            }
        
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                     return com.AS_DataRequest(ProviderName, ParamsX);
            }
            catch (TimeoutException te)
            {
                // A timeout is reported without reconnecting or retrying. Only a
                // CommunicationException leads to InicializaServer.
                throw new COMException(te.GetType().FullName+Message);
            }
            catch (Exception ex)
            { throw new COMException(ex.GetType().FullName + ex.Message); }
        }
        /// <summary>
        /// Same pattern as AS_GetParams and AS_RowRequest: reconnect and retry once on a
        /// CommunicationException, and convert every other failure to a COMException.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }

            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }

            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName+Message);
            }
            catch (Exception ex)
            { throw new COMException(ex.GetType().FullName + ex.Message); }

        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName+Message);
            }
            catch (Exception ex)
            { throw new COMException(ex.GetType().FullName + ex.Message); }


        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
               
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName+Message);
            }
            catch (Exception ex)
            { throw new COMException(ex.GetType().FullName + ex.Message);}
        }
        /// <summary>
        /// No branch reconnects or retries. Every failure, including a CommunicationException, is
        /// reported to the caller as a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName+Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Creates no channel. The COM client must call Set_Appserver, then ProgramLogin, before
        /// any other call.
        /// </summary>
        public KNmNcico()
        {

        }
        void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // InicializaServer reconnects with the last endpoint values and replays the last login
            // input. ProgramLogin returns 0 on a channel or timeout failure, so only a return of 1
            // raises here, and a failed login is not surfaced at this point. A call that is retried
            // then runs on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        
        //CONEXIÓN AL SERVICIO WCF
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built, so a later InicializaServer reuses these exact
            // values.
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call aborts the previous channel before replacing it. Dispose closes the newest.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The channel is taken from a wrapper built from the two values and is cast to
            // IClientChannel elsewhere for Abort, Close and State.
            com = new KactusDiscovery.ServiceWrapper<IKNmNcicoWCF>(valueA, valueB).Channel;
        }
        void OnChannelFaulted(Object sender, EventArgs e)
        {

        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so even input that fails the cast becomes the replay
                // input for later reconnects.
                g_data_in = p_data_in;
                object[] pData_in = (object[])p_data_in;
                object[] pData_out;
                // The return value and error text from the server are passed back unchanged.
                // Callers read the int to decide whether the login succeeded.
                int valor = com.ProgramLogin(pData_in, out pData_out, out p_txtError);
                p_data_out = pData_out;
                return valor;

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // A channel or timeout failure does not throw. It returns 0, sets p_data_out to a
                // boxed 0 rather than an array, and puts the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this message carries no type name, only the exception
                // text.
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData_in;
            // DBNull input is sent as {""}, and anything else must be an object[]. The cast lies
            // outside the try, so a wrong type escapes as InvalidCastException.
            if (pDataIN is System.DBNull)
            {
                pData_in = new object[1];
                pData_in[0] = "";
            }
            else
                pData_in = (object[])pDataIN;
            
            try
            {
                object[] pData_out;
                int valor = com.Generic(pData_in, out pData_out);
                pDataOUT = pData_out;
                return valor;

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // No reconnect on any failure. The caller receives the inactivity message and must
                // establish the session again itself.
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws. Any
                // other state gets an orderly Close.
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

        /// <summary>
        /// This and the following four methods never reconnect. Channel and timeout failures all
        /// become the inactivity message, joined to the type name with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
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
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument is reported as a
                // COMException naming InvalidCastException.
                object[] data_in = (object[])pArrPrograma;
                object[] data_out;
                com.BuscarPathProgramaArreglo(data_in, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's int unchanged, with no out parameters to inspect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {

                object[] pData_in = (object[])pDataIN;
                return com.GenerarRMT(pData_in);

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Sends only the array and returns nothing. Success is signalled only by the absence of an
        /// exception.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData_in = (object[])pDataIN;
                com.AsignaEmpresa(pData_in);
               
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " +ex.Message);
            }
        }


        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData_in = (object[])pDataIN;
                object[] pData_out;
                int valor = com.EjecutarSQL(pData_in, out pData_out, out pStError);
                pDataOUT = pData_out;
                return valor;

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // The retry repeats the cast because locals declared in the try block are out of
                // scope in this catch.
                InicializaServer();
                object[] pData_in = (object[])pDataIN;
                object[] pData_out;
                int valor = com.EjecutarSQL(pData_in, out pData_out, out pStError);
                pDataOUT = pData_out;
                return valor;
            }
            catch (TimeoutException te)
            {
                // The server may have run the statement already, so it is not sent again.
                InicializaServer();
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


     

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // A non-array pDataIn fails here and is reported through the general catch.
                object[] pData_in = (object[])pDataIn; 
                object[] pData_out;
                int valor = com.Procesar(pData_in, out pData_out, out pStError);
                pDataOut = pData_out;
                return valor;

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // Like ProgramLogin, a channel or timeout failure returns 0 with a boxed 0 output
                // and the error text, without reconnecting. Callers must check both the return
                // value and pStError.
                pDataOut = 0;
                pStError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                pDataOut = 0;
                pStError = te.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int Progreso(object pDataIn,out object pDataOut, out string pStError)
        {
            // Declared outside the try so the catch blocks can reuse them when retrying.
            object[] pData_in;
            int valor;
            object[] pData_out;

            try
            {
                 pData_in = (object[])pDataIn;
                 valor = com.Progreso(pData_in, out pData_out, out pStError);
                pDataOut = pData_out;
                return valor;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Both a CommunicationException and a timeout lead to a reconnect and one more
                // call. A repeated call is treated as harmless here, unlike in EjecutarSQL.
                InicializaServer();
                pData_in = (object[])pDataIn;
                valor = com.Progreso(pData_in, out pData_out, out pStError);
                pDataOut = pData_out;
                  
                return valor;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                pData_in = (object[])pDataIn;
                valor = com.Progreso(pData_in, out pData_out, out pStError);
                pDataOut = pData_out;
                  
                return valor;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
}
