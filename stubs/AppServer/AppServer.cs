// Stand-in for the application server behind IKNmCvConWCF, which can't be had here. It hosts the
// contract over the same binding as KactusDiscovery.ServiceWrapper, prints one line for each call
// it gets and answers each call from what it was sent; it runs no SQL and holds no real data.
// Start: mono AppServer.exe <port> <provider>...
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmCvConBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmCvConWCF
    {
        static string[] providers = new string[0];
        static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        static readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        bool loggedIn;

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("AppServer escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Opens the host at net.tcp://localhost:port/IKNmCvConWCF serving these providers,
        /// with no data or params yet.</summary>
        public static ServiceHost Open(int port, params string[] providerNames)
        {
            providers = providerNames;
            data.Clear();
            parameters.Clear();
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmCvConWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKNmCvConWCF");
            host.Open();
            return host;
        }

        static string Text(object value)
        {
            Array items = value as Array;
            return items == null ? Convert.ToString(value) : "[" + string.Join(",", items.Cast<object>().Select(Text)) + "]";
        }

        /// <summary>Prints the call, then refuses it on a session that has not logged in.</summary>
        void Called(string operation, params object[] sent)
        {
            Console.WriteLine(operation + " " + string.Join(" ", sent.Select(Text)));
            if (!loggedIn && operation != "ProgramLogin")
                throw new FaultException("Sesión sin ingreso: llame primero a ProgramLogin");
        }

        void Provider(string operation, string providerName, params object[] sent)
        {
            Called(operation, new object[] { providerName }.Concat(sent).ToArray());
            if (!providers.Contains(providerName))
                throw new FaultException("Proveedor desconocido: " + providerName);
        }

        /// <summary>An empty first item returns 1 with this refusal; else pDataIN comes back and 0.</summary>
        static int EchoUnlessEmpty(object[] pDataIN, string refusal, out object[] pDataOUT, out string pStError)
        {
            bool empty = string.IsNullOrEmpty(Convert.ToString(pDataIN[0]));
            pDataOUT = empty ? null : pDataIN;
            pStError = empty ? refusal : "";
            return empty ? 1 : 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            data[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            object records;
            data.TryGetValue(ProviderName, out records);
            RecsOut = records == null ? 0 : 1;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Provider("AS_DataRequest", ProviderName, (object)Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Called("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider("AS_GetParams", ProviderName);
            object values;
            parameters.TryGetValue(ProviderName, out values);
            return values;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Provider("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider("AS_Execute", ProviderName, CommandText, Params);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("Comando vacío para el proveedor " + ProviderName);
            parameters[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Called("ProgramLogin", (object)pDataIN);
            int res = EchoUnlessEmpty(pDataIN, "Usuario vacío: ingreso rechazado", out pDataOUT, out pStError);
            if (res == 0)
                loggedIn = true;
            return res;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Called("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Called("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Called("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Called("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Called("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Called("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Called("EjecutarSQL", (object)pDataIN);
            return EchoUnlessEmpty(pDataIN, "Instrucción SQL vacía", out pDataOUT, out pStError);
        }
    }
}
