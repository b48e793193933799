// Plain stand-in for the application server, which is not part of this project: it hosts the
// IKEd3perfWCF contract on net.tcp://localhost:PORT/IKEd3perfWCF so that KEd3perf has a peer.
// One instance per session. Data packets are byte[] of UTF-8 text, one record a line. It runs no SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KEd3perfBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKEd3perfWCF
    {
        // Registros de cada proveedor, comunes a todas las sesiones del proceso.
        static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();

        string usuario, empresa;

        static void Main(string[] args)
        {
            string direccion = "net.tcp://localhost:" + args[0] + "/IKEd3perfWCF";
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKEd3perfWCF), new NetTcpBinding(SecurityMode.None), direccion);
            host.Open();
            Console.WriteLine("Escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }

        // Registra la llamada y exige una sesion con login.
        void Llamada(string operacion, object argumento)
        {
            Console.WriteLine(operacion + " usuario=" + usuario + " " + argumento);
            if (usuario == null)
                throw new FaultException(operacion + ": la sesion no ha hecho login");
        }

        static byte[] Paquete(IEnumerable<string> registros)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", registros));
        }

        static string Texto(object paquete)
        {
            return Encoding.UTF8.GetString((byte[])paquete);
        }

        static List<string> Proveedor(string nombre)
        {
            List<string> registros;
            if (!proveedores.TryGetValue(nombre, out registros))
                proveedores[nombre] = registros = new List<string>();
            return registros;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin usuario=" + pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario, "BD_" + usuario.ToUpperInvariant() };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName);
            lock (proveedores)
                Proveedor(ProviderName).AddRange(Texto(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName + " " + CommandText);
            List<string> registros;
            lock (proveedores)
                registros = Proveedor(ProviderName).Where(r => r.Contains(CommandText)).ToList();
            if (Count != -1)
                registros = registros.Take(Count).ToList();
            RecsOut = registros.Count;
            return Paquete(registros);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName);
            return string.Join("|", Data);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames", "");
            lock (proveedores)
                return Paquete(proveedores.Keys.ToList());
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName);
            lock (proveedores)
                return Proveedor(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName);
            string inicio = Texto(Row);
            lock (proveedores)
                return Paquete(Proveedor(ProviderName).Where(r => r.StartsWith(inicio)).ToList());
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName + " " + CommandText);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("AS_Execute: comando vacio");
            lock (proveedores)
                Proveedor(ProviderName).RemoveAll(r => r.Contains(CommandText));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN.Length + " datos");
            pDataOUT = new object[] { usuario }.Concat(pDataIN).ToArray();
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("ActualizarSalidas: codigo de programa vacio");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pStParams);
            pDataOUT = pArrPrograma.Select(p => (object)(pStParams + "/" + p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN.Length + " datos");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN[0]);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN[0]);
            string sentencia = pDataIN[0] as string;
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(sentencia))
            {
                pStError = "EjecutarSQL: sentencia vacia";
                return 1;
            }
            pDataOUT = new object[] { usuario, empresa, sentencia };
            return 0;
        }
    }
}
