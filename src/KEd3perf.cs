/*
 * Exposes a COM-visible application server whose Midas IAppServer and IKEd3perf calls are
 * forwarded to a WCF session channel held in com. Set_Appserver must run first to build that
 * channel, and ProgramLogin stores its input so that InicializaServer can rebuild the channel and
 * log in again. Most methods turn COM variants (DBNull, single values) into the object[] arrays
 * the contract expects, and turn exceptions into COMException. Several methods handle a transport
 * failure by calling InicializaServer and retrying the call once; the others report the failure
 * using the inactivity text in Message. Dispose closes the channel, or aborts it if it has
 * faulted.
 */
using KEd3perfBD.ServiceReference;
using KactusDiscovery;

using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KEd3perfBD
{
    /// <summary>
    /// AutoDual gives COM clients a dual class interface for both early and late binding, and the
    /// ProgId lets them create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F7C41E14-1DF3-42E4-A22C-0D07B605899E")]
    [ProgId("KEd3perfBD.KEd3perf")]

    public class KEd3perf : IKEd3perf, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after the exception type name when a communication or timeout failure is
        /// reported without a retry; it tells the user the inactivity time was exceeded and asks
        /// them to log in again.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        // Peticiones de metodos a WCF
        private ServiceReference.IKEd3perfWCF com = null;
        /// <summary>
        /// g_data_in holds the last login input given to ProgramLogin, so InicializaServer can
        /// replay it; g_data_out receives the output of that replay.
        /// </summary>
        private Object g_data_in, g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when the reconnect
        /// fails.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, reused by InicializaServer to build
        /// a new channel.
        /// </summary>
        string g_servidor, g_puerto;

        /// <summary>
        /// COM activation needs a public parameterless constructor; the channel is created later by
        /// Set_Appserver, and com stays null until then.
        /// </summary>
        public KEd3perf()
        {

        }

        /// <summary>
        /// A null result from the service becomes DBNull.Value, so the COM caller gets a variant
        /// Null instead of Empty.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref  Object OwnerData)
        {
            try
            {
                // If Set_Appserver has not been called, com is null here and the
                // NullReferenceException leaves through the last catch as a COMException.
                Object Res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Res == null)
                {
                       return DBNull.Value;
                }       
                else
                    return Res;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it must be caught first;
                // a fault raised by the server is reported with its own message and is not
                // retried.
                throw new COMException(ex.Message);
              
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
              // Reconnects and logs in again, then repeats the call once; ErrorCount and OwnerData
              // come from this second call. An exception thrown by the retry is not caught here
              // and reaches the caller as is.
              InicializaServer();
              Object Res2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
              if (Res2 == null)
              {
                  return DBNull.Value;
              }
              else
                  return Res2;
             
            }
            catch (TimeoutException Ex)
            {

               // Unlike most other methods here, a timeout is retried in the same way as a
               // transport failure.
               InicializaServer();
               Object Res3 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
               if (Res3 == null)
               {
                   return DBNull.Value;
               }
               else
                   return Res3;
            }
            catch (Exception ex)
            {
               
                // The type name and the message are joined with no separator, e.g.
                // "System.InvalidCastException" followed directly by the text.
                throw new COMException(ex.GetType().FullName + ex.Message);
               
            }
        }

        /// <summary>
        /// The contract takes Params as object[], so the COM variant is normalized before the call.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, string CommandText, ref  Object Params, ref  Object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // A variant Null becomes "" and is then wrapped at 144, so the server receives [""].
            if (Params is DBNull)
                Params = "";

            Object[] NewParams;

            // An array is passed as it is; any other value is wrapped as a single element, e.g. 5
            // becomes [5].
            if (Params is Object[])
            {
                NewParams = (Object[])Params;
            }
            else
            {
                NewParams = new Object[1];
                NewParams[0] = Params;
            }
            try
            {
                Object o = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref NewParams, ref OwnerData);
                // The caller's Params is set back to "" after the call, and any values the server
                // put back into NewParams are discarded.
                Params = "";
               
                return o;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
              InicializaServer();
              Object o2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref NewParams, ref OwnerData);
              Params = "";

              return o2;
            }
            catch (TimeoutException Ex)
            {
                InicializaServer();
                Object o3 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref NewParams, ref OwnerData);
                Params = "";

                return o3;
            }
            catch (Exception ex)
            {
               
                throw new COMException(ex.GetType().FullName + ex.Message);
               
            }
            
        }

        /// <summary>
        /// The contract takes Data as object[]; a variant Null is sent as [""].
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {

            Object[] NewParams;
            if (!(Data is DBNull))
            {
                // This cast runs before the try, so a non-null Data that is not an array throws
                // InvalidCastException without conversion to COMException.
                NewParams = (Object[])Data;
            }
            else
            {
                NewParams = new Object[1];
                NewParams[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, NewParams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
              InicializaServer();
              return com.AS_DataRequest(ProviderName, NewParams);
  
            }
            catch (TimeoutException Ex)
            {
                // Timeouts are not retried here; they are reported as the type name followed by
                // Message.
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        /// <summary>
        /// Retries once after a reconnect on a transport failure only; timeouts and other errors
        /// become COMException.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {

              InicializaServer();
              return com.AS_GetProviderNames();

            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
               
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
           
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames; OwnerData is passed by reference to the
        /// service and updated in place.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
              InicializaServer();
              return com.AS_GetParams(ProviderName, ref OwnerData);
 
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        /// <summary>
        /// Row is forwarded unchanged; only transport failures are retried.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, Int32 RequestType, ref  Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex )
            {

              InicializaServer();
              return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

           
        }

        /// <summary>
        /// No retry path: a transport failure is reported with its own message, and a timeout with
        /// Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
           
        }



        #region IKEd3perf Members

        /// <summary>
        /// The input is stored before the call so that InicializaServer can replay the login. It is
        /// stored even if this login fails, and the replay calls this method again with the same
        /// value.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {

            try
            {
                g_data_in = p_data_in;
                 int respuesta;
                // A non-array input fails here inside the try and is reported through the last
                // catch, with the message only.
                Object[] _p_data_in = (Object[])p_data_in;
                Object[] _p_data_out;
                respuesta = com.ProgramLogin
              (_p_data_in, out _p_data_out, out p_txtError);
               p_data_out = _p_data_out;
               return respuesta;

               
            }
            catch (FaultException ex)
            {
                // A server fault is thrown, while transport and timeout failures below are
                // returned as values.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                // Transport failures do not throw here: they return 0 with p_data_out set to 0 and
                // the exception text in p_txtError. InicializaServer checks p_data_out to abort the
                // reconnect when the replayed login fails this way.
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }
            catch (TimeoutException Ex)
            {
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }

            catch (Exception ex)
            {
                // Unlike the other methods, the type name is left out of this message.
                throw new COMException(ex.Message);
            }
        }       

        /// <summary>
        /// A variant Null becomes [""] before the call. DBNull.Value is a singleton, so the
        /// reference comparison is enough.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] _pDataIN;
            if (pDataIN == DBNull.Value)
            {
                _pDataIN = new Object[1];
                _pDataIN[0] =  "";
            }
            else
            {
                // This cast is outside the try, so a value that is not an array throws
                // InvalidCastException without conversion.
                _pDataIN = (Object[])pDataIN;   
            }
            Object[] _pDataOUT;
            int Result;

            try
            {
                Result = com.Generic(_pDataIN, out _pDataOUT);
                pDataOUT = _pDataOUT;
                return Result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
             // No reconnect here: transport failures and timeouts become a COMException of the
             // type name followed directly by Message.
             throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// From here on, messages put two spaces between the exception type name and the text. None
        /// of these methods retry.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the program code to the service; errors are converted as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// The program array is cast inside the try, so a non-array argument is reported as a
        /// COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            Object[] _pDataOUT;

            try
            {
                Object[] _pArrPrograma = (Object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The return value comes straight from the service; the input must be an object[].
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] _pDataIN = (Object[])pDataIN;
                return com.GenerarRMT(_pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// The input must be an object[]; any failure is reported without a retry.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] _pDataIN = (Object[])pDataIN;
                com.AsignaEmpresa(_pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnect, on both transport failures and timeouts. If the replayed
        /// login fails, InicializaServer throws a COMException carrying the login error text
        /// instead.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            Object[] _pDataOUT;
            int Result;

            try
            {
                Object[] _pDataIN = (Object[])pDataIN;
                Result = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return Result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                // The input is cast again because the cast in the try block is out of scope here;
                // the retried call sets pDataOUT and pStError.
                InicializaServer();
                Object[] _pDataIN1 = (Object[])pDataIN;
                Object[] _pDataOUT1;
                int Result1;
                Result1 = com.EjecutarSQL(_pDataIN1, out _pDataOUT1, out pStError);
                pDataOUT = _pDataOUT1;
                return Result1;
                        
            }
            catch (TimeoutException Ex)
            {
                InicializaServer();
                Object[] _pDataIN2 = (Object[])pDataIN;
                Object[] _pDataOUT2;
                int Result2;
                Result2 = com.EjecutarSQL(_pDataIN2, out _pDataOUT2, out pStError);
                pDataOUT = _pDataOUT2;
                return Result2;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            
        }
             
        #endregion
       
       
        /// <summary>
        /// The contract requires a session, so a new channel starts a new server session. The login
        /// must be sent again before retrying the call. This method builds a new channel from the
        /// stored endpoint arguments (Set_Appserver aborts the previous one) and replays the stored
        /// login. A return of 1, or a transport failure (ProgramLogin returns 0 with p_data_out set
        /// to 0), aborts with the error text; otherwise the caller retries.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // A successful login returns an object[] in g_data_out, whereas the transport-failure
            // path in ProgramLogin sets the boxed int 0, so the type test tells the two apart.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
                throw new COMException(g_Txterror);
        }
       
        /// <summary>
        /// Replaces the current channel and aborts the previous one, so its connection and session
        /// are released. The arguments are kept for later reconnects.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // The old channel is kept until the new one exists, and only then aborted.
            ServiceReference.IKEd3perfWCF anterior = com;
           
            com = new ServiceWrapper<IKEd3perfWCF>(pStServidor,pStPuerto).Channel;
            // On the first call com is null, so nothing is aborted.
            if (anterior != null)
                ((System.ServiceModel.IClientChannel)anterior).Abort();

        }
        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            // Se valida el estado del canal antes de cerrarlo o abortarlo
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted; any other
                // state gets a normal Close.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }

        }
    }
}
