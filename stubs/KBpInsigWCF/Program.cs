// Stand-in for the application server's KBpInsigWCF service, not a rebuild of it: a plain in-memory
// service that answers IKBpInsigWCF on a loopback port so that KBpInsig can run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KBpInsigBD.ServiceReference;

namespace KBpInsigWCF
{
    public static class Program
    {
        /// <summary>
        /// Abre el servicio en net.tcp://localhost:puerto/KBpInsigWCF.
        /// </summary>
        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servicio));
            ObjectArrayKnownType.Aplicar(host.AddServiceEndpoint(typeof(IKBpInsigWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/KBpInsigWCF"));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("KBpInsigWCF escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// El ingreso y la empresa son de la sesion; los proveedores, de todas las sesiones.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKBpInsigWCF
    {
        static readonly Dictionary<string, List<object>> registros = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        private string usuario;
        private object empresa;

        private void Validar()
        {
            if (usuario == null) { throw new FaultException("La sesion no ha ingresado: llame primero a ProgramLogin"); }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIN = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuarioIN == "")
            {
                pDataOUT = new object[0];
                pStError = "Falta el usuario";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Validar();
            empresa = pDataIN[0];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Validar();
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName)) { registros[ProviderName] = new List<object>(); }
                registros[ProviderName].AddRange(Delta as object[] ?? new object[] { Delta });
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Validar();
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName)) { throw new FaultException("No existe el proveedor " + ProviderName); }
                List<object> lista = registros[ProviderName];
                object[] resultado = lista.Take(Count == -1 ? lista.Count : Count).ToArray();
                RecsOut = resultado.Length;
                return resultado;
            }
        }

        public object AS_GetProviderNames()
        {
            Validar();
            lock (registros) { return registros.Keys.ToArray<object>(); }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Validar();
            lock (parametros) { parametros[ProviderName] = Params; }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Validar();
            lock (parametros) { return parametros.ContainsKey(ProviderName) ? parametros[ProviderName] : new object[0]; }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Validar();
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Validar();
            return Data;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Validar();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Validar();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Validar();
            string comando = Convert.ToString(pDataIN[0]);
            if (comando == "")
            {
                pDataOUT = new object[0];
                pStError = "El comando SQL esta vacio";
                return 1;
            }
            pDataOUT = new object[] { comando, empresa };
            pStError = "";
            return 0;
        }
    }
}
