/*
 * Exposes a sessionful WCF service to COM callers: each public method forwards its arguments over
 * one client channel, converting COM variants such as DBNull or a plain object into the object[]
 * shapes the service contract declares. The expected order is Set_Appserver to open the channel,
 * ProgramLogin to start the server-side session, then any other call. Service faults reach the
 * caller as a COMException carrying the fault's message, and most other failures become a
 * COMException prefixed with the exception's type name; ProgramLogin instead reports transport
 * failures through its return value. Several methods, on a CommunicationException, rebuild the
 * channel, replay the saved login and retry the call once.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;

namespace KBpInsigBD
{
    /// <summary>
    /// Each instance holds one channel plus the login data needed to rebuild it, so its calls share
    /// one server session; the AutoDual class interface exposes every public method to COM,
    /// including the AS_ methods that IKBpInsig does not declare.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("AFFD4E3D-18F8-48E6-8356-9CEB89022E80")]
    [ProgId("KBpInsigBD.KBpInsig")]
    /** @ingroup KBpInsigBD*/
    public class KBpInsig : IKBpInsig, IAppServer, IDisposable
    {
        #region ivariables
        /// <summary>
        /// Null until Set_Appserver runs; a call made before then fails with NullReferenceException
        /// inside the try block and reaches the COM caller as a COMException.
        /// </summary>
        private ServiceReference.IKBpInsigWCF com;  // instancia del componente WCF
        /// <summary>
        /// Appended to the exception type name when most calls fail by timeout, and on transport
        /// failure in the methods that do not retry; it tells the user that the inactivity time was
        /// exceeded and to log in again.
        /// </summary>
        readonly String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can replay the login on a
        /// new channel; g_data_out and g_Txterror only receive that replay's results.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, reused to rebuild the channel after a
        /// transport failure.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public KBpInsig()
        {
        }

        /// <summary>
        /// Recovers a lost session by rebuilding the channel from the saved Set_Appserver arguments
        /// and logging in again with the saved login input. Callers invoke it from a catch block
        /// and then repeat their call there, so an exception from here or from the repeated call is
        /// not converted by that method's other catch clauses.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin also returns 1 on a communication failure or timeout, so that case
            // raises here with the failure's text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // A failed replay stops the retry here, with the server's or the transport's error
                // text as the message.
                throw new COMException(g_Txterror);
            }
        }

        #region IAppServer Implementation
        /// <summary>
        /// Informacion del DLL para que lo pueda manejar el server
        /// al momento de hacer la instalacion 
        /// </summary>
        /// <param name="valueA"></param>
        /// <param name="valueB"></param>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built so that a later InicializaServer reconnects with
            // the same values.
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call aborts the old channel, if any, and opens a new one. The contract requires
            // a session, so server-side state such as the login belongs to this channel.
            if (com != null) { ((System.ServiceModel.IClientChannel)com).Abort(); }
            // The Abort above and Dispose cast this proxy to IClientChannel, so it must be a WCF
            // client channel.
            com = new ServiceWrapper<KBpInsigBD.ServiceReference.IKBpInsigWCF>(valueA, valueB).Channel;
        }

        /// <summary>
        /// On a transport failure the delta is sent once more on a rebuilt, logged-in channel;
        /// ErrorCount and OwnerData then come from that second call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is returned as DBNull.Value so COM receives a null variant rather
                // than an empty one.
                if (result == null) { return DBNull.Value; }
                return result;
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return DBNull.Value; }
                return result;
            }
            // A timeout may come after the server has already applied the delta, so it is not
            // retried.
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        /// <summary>
        /// Adapts COM variants to the contract's object[] Params: a DBNull Params becomes "" and
        /// then the one-element array {""}, a single value 5 becomes {5}, and an object[] passes
        /// through as is. Unlike the other AS_ methods, a timeout is also retried once after the
        /// session is rebuilt.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // CommandText is sent as an empty string rather than null.
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }
            object[] Params1;
            if (Params is object[] && !(Params is DBNull))
            { Params1 = (object[])Params; }
            else
            {
                Params1 = new object[1];
                Params1[0] = Params;
            }
            try
            {
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params1, ref OwnerData);
                // The caller's Params is reset to "" after success, so whatever the server
                // returned in Params1 is not handed back; RecsOut and OwnerData are.
                Params = "";
                return Result;
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params1, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params1, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Data1;
           
                // A non-DBNull Data must already be an object[]: the cast runs before the try, so
                // any other value fails with InvalidCastException rather than a COMException.
                // DBNull is sent as {""}.
                if (!(Data is DBNull))
                { Data1 = (object[])Data; }
                else
                {
                    Data1 = new object[1];
                    Data1[0] = "";
                }
            try
            {
                return com.AS_DataRequest(ProviderName, Data1);
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Data1);
            }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        /// <summary>
        /// Same pattern as AS_GetParams and AS_RowRequest below: one retry on a rebuilt session
        /// after a transport failure, none after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        /// <summary>
        /// Unlike the other AS_ calls, a transport failure is not retried; it becomes a
        /// COMException carrying only the failure's message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException e) { throw new COMException(e.Message); }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        #endregion

        #region IKBpInsig Members

        /// <summary>
        /// Starts the server-side session on the current channel and records its input for later
        /// replays; p_data_in must be an object[], and any other value ends in a COMException from
        /// the last catch clause.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so the input is kept even when the cast or the call then
                // fails.
                g_data_in = p_data_in;
                object[] pdata_in = (object[])p_data_in;
                object[] pdata_out;

                int retorno = com.ProgramLogin(pdata_in, out pdata_out, out p_txtError);
                p_data_out = pdata_out;
                return retorno;
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // A transport failure is reported through p_txtError with a return of 1 rather
                // than as an exception, and p_data_out is set to the number 0 instead of an array.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e) { throw new COMException(e.Message); }

        }
        /// <summary>
        /// A DBNull input is sent as {""}; any other value must be an object[], and since the cast
        /// sits outside the try a wrong type fails with InvalidCastException. Transport failures
        /// and timeouts are not retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN2;
            if (pDataIN is DBNull)
            {
                pDataIN2 = new object[1];
                pDataIN2[0] = "";
            }
            else { pDataIN2 = (object[])pDataIN; }
            try
            {
                object[] pDataOUT2;
                int retorno = com.Generic(pDataIN2, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return retorno;
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException e) { throw new COMException(e.GetType().FullName + Message); }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }

        }

        /// <summary>
        /// This and the methods after it, except EjecutarSQL, never retry: transport failures and
        /// timeouts become a COMException made of the type name, two spaces and the inactivity
        /// message.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }


        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, as in GenerarRMT and AsignaEmpresa, so a non-array
                // input surfaces as a COMException whose text begins with
                // System.InvalidCastException.
                object[] pArrPrograma2 = (object[])pArrPrograma;
                object[] pDataOUT2;
                com.BuscarPathProgramaArreglo(pArrPrograma2, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }


        public int GenerarRMT(object pDataIN)
        {

            try
            {
                object[] pDataIN2 = (object[])pDataIN;
                return com.GenerarRMT(pDataIN2);
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + "  " + e.Message); }

        }

        public void AsignaEmpresa(object pDataIN)
        {
            try{
            object[] pDataIN2=(object[])pDataIN;
            com.AsignaEmpresa(pDataIN2);
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        
        /// <summary>
        /// Ejecuta un SQL dentro de programas rapidos
        /// </summary>
        /// <param name="v_CMD">encodeXML de los parametros a enviar al WCF (st_comando,Provider,BD,Parametros)</param>
        /// <returns>EncodeXML que contiene el resulta obtenido de la ejecucion de del SQL</returns>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                // pDataIN must be an object[]; after a transport failure the statement is sent
                // once more on a rebuilt session.
                object[] pDataIN1 = (object[])pDataIN;
                object[] pDataOUT1;

                int vR_Retorno = com.EjecutarSQL(pDataIN1, out pDataOUT1, out pStError);

                pDataOUT = pDataOUT1;

                return vR_Retorno;
            }
            catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The input is cast again because the try block's locals are out of scope here;
                // pDataOUT and pStError come from the second call.
                InicializaServer();
                object[] pDataIN1;
                pDataIN1 = (object[])pDataIN;
                object[] pDataOUT1;

                int vR_Retorno = com.EjecutarSQL(pDataIN1, out pDataOUT1, out pStError);

                pDataOUT = pDataOUT1;

                return vR_Retorno;
            }
            // A timeout may come after the server has already run the statement, so it is not
            // retried.
            catch (System.TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + "  " + e.Message); }
           
        }
        #endregion

        #region IDisposable Members

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Implementacion de IDisposable
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                // A faulted channel is aborted because closing it would throw; otherwise Close
                // ends the session normally.
                if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)this.com).Close();
            }
        }
        #endregion
    }

  
    /// <summary>
    /// Interface para el Programa 
    /// </summary>
    ///  @ingroup KBpInsigBD
    [ComVisible(true)]
    [Guid("E01E3B83-A266-4680-92F9-46B645AAD878")]
    public interface IKBpInsig
    {
        /// <summary>
        /// IKBpInsig declares only the program-level methods; the AS_ methods are reached through
        /// IAppServer or the class interface.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
