/*
 * Exposes a remote WCF service to COM clients: each service call reshapes the arguments where
 * needed into object arrays, forwards them over one shared session channel, and reports most
 * failures as COMException. Callers must run Set_Appserver, which stores the two connection values
 * and builds the channel, and then ProgramLogin, which stores the login payload. InicializaServer
 * replays those stored values to rebuild the channel and log in again. Only AS_ApplyUpdates,
 * AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL
 * retry once after a communication error; the others report it. FaultException derives from
 * CommunicationException and is caught first in every call, so errors the server itself raises are
 * never retried.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using KNmCvConBD.ServiceReference;

namespace KNmCvConBD
{
    /// <summary>
    /// AutoDual generates a class interface over the public members, so COM clients can reach the
    /// IAppServer and IAppServerGateway methods by early or late binding; clients create the object
    /// by this ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmCvConBD.KNmCvCon")]
    [ComVisible(true), Guid("C776CCA0-BD3D-49D9-B2FB-EEFEE207A683")]

    public class  KNmCvCon: IAppServerGateway, IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel to the service. It is null until Set_Appserver runs and is replaced on
        /// each reconnect. A call made while it is null throws NullReferenceException, which the
        /// catch-all handlers turn into COMException.
        /// </summary>
        IKNmCvConWCF com;
        /// <summary>
        /// User-facing text asking the user to log in again. It is appended after the exception
        /// type name in the COMException raised for most timeouts, and for communication failures
        /// in most members that do not retry.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; 
        /// <summary>
        /// Login payload stored by ProgramLogin, so InicializaServer can send the same login again
        /// on a rebuilt channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These receive the output and error text of the replayed login; InicializaServer throws
        /// the error text when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Connection values stored by Set_Appserver and passed back to it on every reconnect.
        /// </summary>
        string g_valueA; 
        string g_valueB; 


        /// <summary>
        /// COM activation needs this public parameterless constructor; it creates no channel, so
        /// Set_Appserver must run before any service call.
        /// </summary>
        public KNmCvCon()
	    {
	    }

        /// <summary>
        /// On a communication failure the update is sent once more on a fresh logged-in channel; a
        /// second failure leaves this method uncaught. A timeout also gets a fresh logged-in channel
        /// but is raised, not resent, since the server may already have applied the update.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object OValues;
            try
            {
                OValues = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller gets a Null variant rather
                // than an Empty one.
                if (OValues == null)
                    return DBNull.Value;
                return OValues;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // If the reconnect's login fails, its COMException leaves the method here and the
                // update is not resent.
                this.InicializaServer();
                OValues = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (OValues == null)
                    return DBNull.Value;
                return OValues;
            }
            catch (System.TimeoutException ex)
            {
                this.InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command is sent as an empty string. A DBNull Params becomes "", and any
            // non-array value is wrapped because the service takes object[]: DBNull gives {""}, 7
            // gives {7}, and an object[] is passed through unchanged.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] pValues;
            if (Params is object[])
                pValues = (object[])Params;
            else
            {
                pValues = new object[1];
                pValues[0] = Params;
            }

            object OValues;
            try
            {
                OValues = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pValues, ref OwnerData);
                // The caller's Params is set to an empty string after the call, so values the
                // service writes back into pValues do not reach the COM caller.
                Params = "";
                return OValues;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Unlike AS_ApplyUpdates, both a lost connection and a timeout reconnect, log in
                // again and repeat the read once. An exception from the repeated read leaves the
                // method without conversion.
                this.InicializaServer();
                OValues = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pValues, ref OwnerData);
                Params = "";
                return OValues;
            }
            catch (System.TimeoutException)
            {
                // A timeout is retried here because a read can safely be sent twice.
                this.InicializaServer();
                OValues = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pValues, ref OwnerData);
                Params = "";
                return OValues;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pValues;

            // Only DBNull is replaced, with {""}; any other value must already be an object[].
            // This cast is outside the try, so a wrong type raises InvalidCastException rather
            // than COMException.
            if (!(Data is DBNull))
                pValues = (object[])Data;
            else
            {
                pValues = new object[1];
                pValues[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, pValues);
            }

            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A lost connection gets one reconnect, login and resend; a timeout gets neither.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, pValues);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); 
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }

            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single reconnect and retry as AS_DataRequest; a failure of the retry leaves
                // the method without conversion.
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException)
            {
                // Same retry pattern as AS_GetProviderNames.
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException)
            {
                // Same retry pattern as AS_GetProviderNames.
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A lost connection is raised with its own message and no reconnect, so this
                // command is never sent twice and the channel is left as it is.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored connection values, then replays the stored login on
        /// it. The order matters because ProgramLogin sends through com, which Set_Appserver has
        /// just replaced. ProgramLogin returns 1 when communication is lost or times out, and this
        /// method turns that into a COMException with the error text, which stops the caller's
        /// retry.
        /// </summary>
        void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // The values are stored before the channel is built, so InicializaServer can rebuild
            // from them later.
            g_valueA = valueA; 
            g_valueB = valueB; 
            // The previous channel is aborted, so a reconnect does not leave its connection open.
            if (com != null)
                ((System.ServiceModel.IClientChannel)(com)).Abort();
            // The Abort above and Dispose cast this channel to IClientChannel, so it must be a WCF
            // client channel.
            com = new KactusDiscovery.ServiceWrapper<IKNmCvConWCF>(valueA, valueB).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                if (((System.ServiceModel.IClientChannel)(com)).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)(com)).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)(com)).Close();
                }
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The payload is stored before the cast and the call, so even a login that fails
                // leaves it ready for InicializaServer to replay.
                g_data_in = p_data_in;
                object[]  pDatain =(object[])p_data_in;
                object[] pDataOut; 
                int res =com.ProgramLogin(pDatain, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return res;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A lost connection or a timeout is reported by returning 1 with the error text
                // and a boxed 0 in p_data_out, instead of throwing; InicializaServer relies on
                // this result to raise its own COMException.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
	    }

        public int Generic(object pDataIN, out object pDataOUT) 
	    {
            object[] pValues; 
            // DBNull is sent as {""}. Any other input is cast to object[] outside the try, so a
            // non-array raises InvalidCastException without conversion.
            if ((pDataIN is DBNull))
            {
                pValues = new object[1];
                pValues[0] = ""; 
            }
            else
            { 
                pValues = (object[])pDataIN;
            }


            try
            {
                object[] pValueOut;
                int res = com.Generic(pValues, out pValueOut);
                pDataOUT = pValueOut;
                return res;
            }
            catch (System.ServiceModel.FaultException ex)

            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect here: a lost connection and a timeout are both raised with the
                // re-login text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
	    }

        /// <summary>
        /// This member and the four after it never reconnect. Every failure becomes a COMException
        /// with two spaces between the exception type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return  com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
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
                // The cast is inside the try, so a non-array pArrPrograma surfaces as a
                // COMException naming InvalidCastException.
                object[] pValuesIn = (object[])pArrPrograma;
                object[] pValueOut;
                com.BuscarPathProgramaArreglo(pValuesIn, pStParams, pStTipUsua, pStCodUsua, out pValueOut);
                // The array the service returned is handed back as a plain object.
                pDataOUT = pValueOut;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

	    public int GenerarRMT(object pDataIN)
	    {
           try
            {
                // The cast is inside the try, as in BuscarPathProgramaArreglo.
                object[] pValuesIn = (object[])pDataIN;
                return com.GenerarRMT(pValuesIn);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
	    }

        public void AsignaEmpresa(object pDataIN)
        {
            try 
            {
                // The cast is inside the try here too.
                object[] pValuesIn = (object[])pDataIN;  
                com.AsignaEmpresa(pValuesIn);
            }

            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
	    }
        
        /// <summary>
        /// Like AS_ApplyUpdates, a communication failure triggers one reconnect, re-login and retry;
        /// a timeout reconnects and logs in again but is raised, so SQL the server may already have
        /// run is not sent twice.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pValuesIn;
            object[] pValueOut;
            int res;
            try
            {
                pValuesIn = (object[])pDataIN;
                res = com.EjecutarSQL(pValuesIn, out pValueOut, out pStError);
                pDataOUT = pValueOut;
                return res;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // If the reconnect's login fails, its COMException leaves the method here and the
                // SQL is not resent.
                this.InicializaServer();
                // pDataIN is cast again because C# does not treat pValuesIn, assigned inside the
                // try, as definitely assigned in this catch.
                pValuesIn = (object[])pDataIN;
                res = com.EjecutarSQL(pValuesIn, out pValueOut, out pStError);
                pDataOUT = pValueOut;
                return res;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer(); 
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }

}
