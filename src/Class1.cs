/*
 * Exposes a remote application server, reached through a WCF session channel, to COM clients.
 * Set_Appserver must run first: it stores the server and port and builds the channel held in com,
 * which every other member calls through. ProgramLogin keeps its input so that InicializaServer
 * can rebuild the channel and log in again; several read methods, AS_ApplyUpdates and EjecutarSQL
 * use it to retry once after a communication failure. WCF and other exceptions are turned into
 * COMException before they reach the caller, with a fixed message for timeouts. Dispose closes the
 * channel, or aborts it if it has faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KGnRpermBD
{
    /// <summary>
    /// COM contract for the client side. Arguments are typed as object so that COM variants and
    /// arrays can pass through; the implementation casts them to Object[] before it forwards them.
    /// </summary>
    [ComVisible(true)]
    [Guid("31C7B9AF-CF60-4486-9282-C1A11D2FB350")]
    public interface IKGnRperm
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel they all use.
        /// </summary>
        void Set_Appserver(String valueA, String valueB);
        /// <summary>
        /// Returns the service's result code; the implementation also returns 1, with the error
        /// text, when the channel fails or times out.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);    
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
       
    }


    /// <summary>
    /// Registered with an explicit ProgId and an AutoDual class interface, so COM clients can
    /// create it by name and bind early or late. It also implements the provider interface that the
    /// AS_ methods serve.
    /// </summary>
    [ComVisible(true)]
    [Guid("C0395D2F-3D32-471F-8718-B37B5760E4F6")]
    [ProgId("KGnRpermBD.KGnRperm")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KGnRperm : IKGnRperm, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, and replaced on each later call to it or to
        /// InicializaServer.
        /// </summary>
        ServiceReference.IAppServerService com;

        /// <summary>
        /// Last login input, stored by ProgramLogin and replayed by InicializaServer.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; they are not passed back to the caller whose
        /// call is being retried.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Kept so that InicializaServer can rebuild the channel with the same values given to
        /// Set_Appserver.
        /// </summary>
        string g_server;
        string g_port;
        /// <summary>
        /// User-facing text added after the exception type name when a call times out or, in some
        /// methods, fails to communicate.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KGnRperm()
        {

        }
        /// <summary>
        /// Rebuilds the channel from the stored server values and replays the last login input. A
        /// login result of 1 is treated as failure and raised to the caller with the login's error
        /// text. The retry that follows only runs if this succeeds.
        /// </summary>
        void InicializaServer()
        {
            // Builds a new channel first, so the login replay and the retry that follows use a
            // fresh session instead of the failed one.
            Set_Appserver(g_server, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }


        /// <summary>
        /// The catch order matters: FaultException derives from CommunicationException and would
        /// otherwise be retried as a channel failure. TimeoutException is not a
        /// CommunicationException, so it gets its own branch.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object aRetorno;
            try
            {
                aRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes to the
                // caller as a null variant.
                if (aRetorno == null)
                {
                    return DBNull.Value;
                }
                return aRetorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Only one retry is made. An exception from InicializaServer or from the second
                // call comes out of this catch block, and the handlers below do not catch it.
                InicializaServer();
                object aRetorno2;
                aRetorno2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aRetorno2 == null)
                    return DBNull.Value;
                return aRetorno2;
            }
            catch (TimeoutException e)
            {
                // The server may have applied the delta before the reply timed out, so it is not
                // sent again: the channel is rebuilt and the timeout is reported.
                InicializaServer();
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }




        /// <summary>
        /// Unlike AS_ApplyUpdates, this method also retries after a timeout, since reading records
        /// again does not change data on the server.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes an empty string before the call.
            if (CommandText == null)
            {
                CommandText = "";

            }
            // DBNull becomes an empty string, so the wrapping below gives {""}.
            if (Params is DBNull)
            {
                Params = "";

            }

            Object[] data;
            // The service takes Object[], so an array passes through unchanged and any other value
            // is wrapped; for example Params = 5 becomes {5}.
            if ((Params is Object[]) && !(Params is DBNull))
                data = (Object[])Params;
            else
            {
                data = new Object[1];
                data[0] = Params;
            }

            try
            {
                object aRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data, ref OwnerData);
                // Params is set to an empty string after each successful call, so any values the
                // service returns in data are not copied back to the caller.
                Params = "";
                return aRetorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object aRetorno2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data, ref OwnerData);
                Params = "";
                return aRetorno2;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object aRetorno3 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data, ref OwnerData);
                Params = "";
                return aRetorno3;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The cast and the wrapping happen before the try block, so a value that is neither DBNull
        /// nor an array throws InvalidCastException to the caller without conversion to
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] _data;
            if (!(Data is DBNull))
                _data = (Object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string, as AS_GetRecords
                // does.
                _data = new Object[1];
                _data[0] = "";
            }


            try
            {

                return com.AS_DataRequest(ProviderName, _data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _data);
            }
            catch (TimeoutException e)
            {
                // Timeouts are not retried here; only communication failures are.
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }



        /// <summary>
        /// Same pattern as AS_GetParams and AS_RowRequest: a fault is reported with the server's
        /// message, a communication failure gets one reconnect and retry, and a timeout is reported
        /// with Message.
        /// </summary>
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
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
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
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }



        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }



        /// <summary>
        /// No retry in any case: a communication failure is reported with its own message instead
        /// of reconnecting.
        /// </summary>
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
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }



        /// <summary>
        /// Each call builds a new channel. The previous value of com is replaced but not closed
        /// here.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_server = valueA;
            g_port = valueB;

            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService>(valueA, valueB).Channel;
        }


        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The input is saved before the cast, so InicializaServer replays it even when this call
        /// fails.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last handler reports
                // with its message only.
                Object[] data1 = (Object[])p_data_in;
                Object[] data2;
                // The out array from the service is assigned through a local, because an out
                // object parameter cannot take an Object[] out argument directly.
                int aRetorno = com.ProgramLogin(data1, out data2, out p_txtError);
                p_data_out = data2;
                return aRetorno;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout failures come back as the failure result 1 with the
                // message, not as an exception, so InicializaServer raises them like a rejected
                // login.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }



        /// <summary>
        /// DBNull input becomes {""}. Any other value is cast outside the try block, so a non-array
        /// throws InvalidCastException without conversion.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] vData;
            if (pDataIN is DBNull)
            {
                vData = new Object[1];
                vData[0] = "";
            }
            else
                vData = (Object[])pDataIN;

            try
            {
                Object[] data;
                int aRetorno = com.Generic(vData, out data);
                pDataOUT = data;
                return aRetorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication failures are not retried here; they are reported with the type
                // name and Message.
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }




        /// <summary>
        /// No retry. Every error except a fault is reported as the exception type name, two spaces,
        /// then a message.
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
                // Communication failures show Message instead of the exception's own text.
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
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
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }




        /// <summary>
        /// The cast happens inside the try block, so a non-array argument becomes a COMException
        /// with the type name and cast message. GenerarRMT, AsignaEmpresa and EjecutarSQL do the
        /// same.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] data1 = (Object[])pArrPrograma;
                Object[] data2;
                com.BuscarPathProgramaArreglo(data1, pStParams, pStTipUsua, pStCodUsua, out data2);
                pDataOUT = data2;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }




        /// <summary>
        /// Returns the service's integer result unchanged. Failures are never retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] data1 = (Object[])pDataIN;
                return com.GenerarRMT(data1);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }




        /// <summary>
        /// No return value; any failure, including a bad cast, is raised as COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] data1 = (Object[])pDataIN;
                com.AsignaEmpresa(data1);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }




        /// <summary>
        /// Returns the service's result code with its output array and error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] data1 = (Object[])pDataIN;
                Object[] data2;
                int aRetorno = com.EjecutarSQL(data1, out data2, out pStError);
                pDataOUT = data2;
                return aRetorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // The input is cast again because data1 from the try block is not in scope here.
                // If the cast had failed, this branch would not be reached.
                InicializaServer();
                Object[] data1 = (Object[])pDataIN;
                Object[] data2;
                // Same input as the first attempt. pStError and pDataOUT come only from this
                // second call.
                int aRetorno = com.EjecutarSQL(data1, out data2, out pStError);
                pDataOUT = data2;
                return aRetorno;
            }
            catch (TimeoutException e)
            {
                // The statement may have run before the reply timed out, so it is not run again:
                // the channel is rebuilt and the timeout is reported.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Safe to call before Set_Appserver, since it does nothing when com is null.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {

                // A faulted channel is aborted because Close on a faulted WCF channel throws; any
                // other state is closed normally.
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((ICommunicationObject)com).Close();
                }

            }
        }

        #endregion
    }


}
