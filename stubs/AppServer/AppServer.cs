// Stand-in application server: a plain WCF host of IAppServerService that keeps everything in memory, so that KGnRperm can run here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KGnRpermBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// A provider of the stand-in: its records, one text line each, and its params.
    /// </summary>
    class Proveedor
    {
        public List<string> Registros = new List<string>();
        public object Params;
    }

    /// <summary>
    /// One instance per session. Providers and exits are shared by every session; the user and
    /// the company belong to the session.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, Proveedor> Proveedores = new Dictionary<string, Proveedor>();
        static readonly List<string> Salidas = new List<string>();

        string usuario;
        string empresa;

        /// <summary>
        /// The text of an input element, or an empty string when it is missing.
        /// </summary>
        static string Elemento(object[] datos, int indice)
        {
            if (datos == null || datos.Length <= indice)
                return "";
            return Convert.ToString(datos[indice]);
        }

        void VerificaSesion()
        {
            if (usuario == null)
                throw new FaultException("Sesion no iniciada");
        }

        /// <summary>
        /// Looks up a provider after checking the session. Called with the providers locked.
        /// </summary>
        Proveedor BuscaProveedor(string ProviderName)
        {
            VerificaSesion();
            Proveedor proveedor;
            if (!Proveedores.TryGetValue(ProviderName, out proveedor))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return proveedor;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificaSesion();
            string texto = Delta is byte[] ? Encoding.UTF8.GetString((byte[])Delta) : Convert.ToString(Delta);
            lock (Proveedores)
            {
                Proveedor proveedor;
                if (!Proveedores.TryGetValue(ProviderName, out proveedor))
                    Proveedores[ProviderName] = proveedor = new Proveedor();
                proveedor.Registros.AddRange(texto.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (Proveedores)
            {
                List<string> registros = BuscaProveedor(ProviderName).Registros;
                if (Count >= 0)
                    registros = registros.Take(Count).ToList();
                RecsOut = registros.Count;
                return Encoding.UTF8.GetBytes(string.Join("\n", registros));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (Proveedores)
            {
                string texto = Elemento(Data, 0);
                return string.Join("\n", BuscaProveedor(ProviderName).Registros.Where(r => r.Contains(texto)));
            }
        }

        public object AS_GetProviderNames()
        {
            VerificaSesion();
            lock (Proveedores)
                return string.Join("\n", Proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Proveedores)
                return BuscaProveedor(ProviderName).Params;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Proveedores)
            {
                string texto = Convert.ToString(Row);
                return BuscaProveedor(ProviderName).Registros.FirstOrDefault(r => r.StartsWith(texto));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Proveedores)
                BuscaProveedor(ProviderName).Params = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = Elemento(pDataIN, 0);
            if (user == "" || Elemento(pDataIN, 1) == "")
            {
                pDataOUT = null;
                pStError = "Usuario o clave invalidos";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificaSesion();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            VerificaSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificaSesion();
            lock (Salidas)
                Salidas.Add(pStCodProg);
            Console.WriteLine("Salida " + pStCodProg + " de " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificaSesion();
            pDataOUT = pArrPrograma.Select(codigo => (object)("programas/" + codigo + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificaSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificaSesion();
            empresa = Elemento(pDataIN, 0);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificaSesion();
            if (Elemento(pDataIN, 0) == "")
            {
                pDataOUT = null;
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }

    public class Program
    {
        /// <summary>
        /// Opens the stand-in on the given port, at the address that ServiceWrapper builds.
        /// </summary>
        public static ServiceHost Abrir(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IAppServerService");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(args.Length > 0 ? int.Parse(args[0]) : 8765);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address.Uri + " (Enter para terminar)");
            Console.ReadLine();
            host.Close();
        }
    }
}
