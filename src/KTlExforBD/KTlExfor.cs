/*
 * A COM-visible adapter that forwards each Midas IAppServer call and each IKTlExfor call to a
 * session-mode WCF channel. Set_Appserver must run first, because it builds the channel that every
 * other method uses. ProgramLogin records its input so that InicializaServer can later rebuild the
 * channel and replay the login. Some calls reconnect and retry once after a
 * CommunicationException. Most other failures are rethrown as COMException, though ProgramLogin
 * instead returns 0 on communication or timeout errors. Dispose closes the channel, or aborts it
 * if it is faulted.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp ;
using System.Runtime.InteropServices;
using KTlExforBD.ServiceReference;
using System.ServiceModel;

namespace KTlExforBD
{
    [ComVisible(true), ProgId("KTlExforBD.KTlExfor"),
    ClassInterface(ClassInterfaceType.AutoDual),
    Guid("271E2D93-FDB6-46CB-88A1-C91DE5073BEA")]
    public class KTlExfor:IKTlExfor, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// User-facing text for timeout and communication errors. It is appended directly after the
        /// exception's type name, and some methods put two spaces between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The WCF channel proxy. Only Set_Appserver assigns it, so before that call the forwarding
        /// methods raise NullReferenceException, which their general catch wraps in a COMException.
        /// </summary>
        private IKTlExforWCF com;

        /// <summary>
        /// State used by InicializaServer. g_valueA and g_valueB come from the last Set_Appserver
        /// call and g_data_in from the last ProgramLogin call. g_data_out and g_Txterror only
        /// receive the outputs of the replayed login.
        /// </summary>
        private object g_data_in;
        private Object g_data_out;
        private string g_Txterror;
        private string g_valueA;
        private string g_valueB;

        public KTlExfor()
        {
        }

        #region "Métodos de IAppServer"

        /// <summary>
        /// Forwards the call unchanged. After a CommunicationException it reconnects and repeats
        /// the call once. After a timeout it reconnects but still throws.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,
            ref object OwnerData)
        {
            try
            {
                object ret;
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value so that the COM caller receives a Null
                // variant instead of a null reference.
                if (ret == null)
                    return DBNull.Value;
                else
                    return ret;
            }
            catch(FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must come
                // first. A fault raised by the service is therefore reported without reconnecting.
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex)
            {
                // The repeated call sits outside the try, so any exception it raises reaches the
                // COM caller unwrapped.
                InicializaServer();
                object ret;
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return DBNull.Value;
                else
                    return ret;
            }
            catch (TimeoutException ex){
                // The channel is rebuilt for the caller's next attempt, but this call still fails
                // with the inactivity message.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params,
            ref object OwnerData)
        {
            // The WCF contract expects a string and an object[]. A DBNull for Params becomes ""
            // and is then wrapped, giving { "" }.
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";
            object[] lc_Params;
            // An array is passed as is. Any other value is wrapped in a one-element array; for
            // example, Params = 5 becomes { 5 }.
            if (Params is object[] && !(Params is System.DBNull)) lc_Params = (object[])Params;
            else
            {
                lc_Params = new object[1];
                lc_Params[0] = Params;
            }
            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lc_Params, ref OwnerData);
                // Params is reset to "" for the COM caller. Any values the service writes back
                // into lc_Params are not returned.
                Params = "";
                return ret;
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lc_Params, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException ex){
                // Unlike the other methods, a timeout here also reconnects and retries instead of
                // throwing.
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lc_Params, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lc_Data;
            // The cast runs before the try, so a non-array, non-DBNull value throws
            // InvalidCastException unwrapped. A DBNull becomes { "" }.
            if (!(Data is System.DBNull)) lc_Data = (object[])Data;
            else
            {
                lc_Data = new object[1];
                lc_Data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, lc_Data);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lc_Data);
            }
            catch (TimeoutException ex){
                // A timeout does not trigger a reconnect here.
                throw new COMException(ex.GetType().FullName + Message);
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
                return com.AS_GetProviderNames();
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                // After a communication failure the method reconnects and asks for the provider
                // names once more.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params,
            ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                // Communication failures are not retried for AS_Execute; only the message is
                // passed on.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the channel from the stored connection values, then replays the last login
        /// input. A login result of 1 throws with the service's error text. Because ProgramLogin
        /// returns 0 on communication errors, such errors do not throw here.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // The stored outputs are overwritten by this replay.
            if (ProgramLogin( g_data_in,out g_data_out, out g_Txterror)==1)
                throw new COMException(g_Txterror);
        
        }

          
        /// <summary>
        /// Keeps both values so that InicializaServer can rebuild the same connection. Each call
        /// replaces com with the Channel of a new ServiceWrapper.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA; 
            g_valueB = valueB;
            var discovery = new KactusDiscovery.ServiceWrapper<IKTlExforWCF>(valueA, valueB);
            com = discovery.Channel;
        }
 

        #region Miembros de IKTlExfor

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
        try
            {
            // The input is stored before the cast, so a later reconnect replays exactly what the
            // caller passed.
            g_data_in=p_data_in;
             object[] lc_Data =(object[])p_data_in;
             object[] lc_data_out;
            int ret = com.ProgramLogin(lc_Data, out lc_data_out, out p_txtError);
            p_data_out=lc_data_out;
            return ret;
            }
            catch(FaultException ex)
        {
                throw new COMException(ex.Message); 
        }
        catch (CommunicationException ex){
            // Communication and timeout errors do not throw here. They return 0, set the output to
            // a boxed 0 and put the message in p_txtError.
            p_data_out=0;
            p_txtError=ex.Message;
            return 0;
        }
            catch(TimeoutException ex){
            p_data_out=0;
            p_txtError=ex.Message;
            return 0;
        }
            catch(Exception ex){
                throw new COMException(ex.Message); 
        }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lc_Data;
            // A DBNull input is turned into the one-element array { "" } before it is forwarded.
            if (pDataIN is System.DBNull)
            {
                lc_Data = new object[1];
                lc_Data[0] = "";
            }
            else
                lc_Data = (object[])pDataIN;
            try
            {
                object[] lc_OUT;
                int ret = com.Generic(lc_Data, out lc_OUT);
                pDataOUT = lc_OUT;
                return ret;
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                // Generic never reconnects. Communication and timeout errors both surface as a
                // COMException carrying Message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                // This method and the ones after it put two spaces between the exception type name
                // and the text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array input ends in the general catch and
                // becomes a COMException.
                object[] lc_Data = (object[])pArrPrograma;
                object[] lc_OUT;
                com.BuscarPathProgramaArreglo(lc_Data, pStParams, pStTipUsua, pStCodUsua, out lc_OUT);
                pDataOUT = lc_OUT;
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] lc_Data = (object[])pDataIN;
                return com.GenerarRMT(lc_Data);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lc_Data = (object[])pDataIN;
                com.AsignaEmpresa(lc_Data);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex){
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex){
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards an object[] request and returns the service's code, output array and error
        /// text. A CommunicationException leads to one retry after reconnecting. A timeout
        /// reconnects and then throws.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] lc_Data = (object[])pDataIN;
                object[] lc_OUT;
                int ret = com.EjecutarSQL(lc_Data, out lc_OUT, out pStError);
                pDataOUT = lc_OUT;
                return ret;
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The input is cast again because lc_Data from the try block is out of scope in
                // this catch.
                object[] lc_Data = (object[])pDataIN;
                object[] lc_OUT;
                int ret = com.EjecutarSQL(lc_Data, out lc_OUT, out pStError);
                pDataOUT = lc_OUT;
                return ret;
            }
            catch(TimeoutException ex)
            {
                // The channel is rebuilt for later calls, but the caller still gets the inactivity
                // message.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex){
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        #region IDisposable Members

        public void Dispose()
        {
            if (com != null)
            {
                // The cast assumes the proxy from ServiceWrapper.Channel implements
                // IClientChannel. A faulted channel is aborted because Close on a faulted WCF
                // channel throws.
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }

        #endregion
    }
}
