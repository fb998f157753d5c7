// Stand-in for the application server (the real one is a whole back end with its database): plain,
// in memory, answering from each call's own input. Not the product's server.
using KBpMarakBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace KBpMarakWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKBpMarakWCF
    {
        // Shared by the whole process, so they outlive a restart of the host.
        static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();
        static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        public static readonly List<string> Llamadas = new List<string>();

        string usuario, empresa;

        public static ServiceHost Iniciar(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKBpMarakWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/IKBpMarakWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]));
            Console.WriteLine("Servidor sustituto escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        void Registrar(string llamada, bool exigeLogin = true)
        {
            lock (Llamadas) Llamadas.Add(llamada);
            Console.WriteLine(llamada);
            if (exigeLogin && usuario == null)
                throw new FaultException("La sesion no ha iniciado sesion (ProgramLogin)");
        }

        static List<string> Registros(string proveedor)
        {
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(proveedor))
                    throw new FaultException("Proveedor desconocido: " + proveedor);
                return proveedores[proveedor].ToList();
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates " + ProviderName + " " + Delta);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName)) proveedores[ProviderName] = new List<string>();
                proveedores[ProviderName].Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords " + ProviderName + " " + Count);
            List<string> registros = Registros(ProviderName);
            if (Count >= 0) registros = registros.Take(Count).ToList();
            RecsOut = registros.Count;
            return string.Join("\n", registros);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest " + ProviderName + " " + Data.Length);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (proveedores) return string.Join("\n", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams " + ProviderName);
            lock (parametros) return parametros.ContainsKey(ProviderName) ? parametros[ProviderName] : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest " + ProviderName + " " + Row);
            return string.Join("\n", Registros(ProviderName).Where(r => r.StartsWith(Convert.ToString(Row))));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute " + ProviderName + " " + CommandText);
            lock (parametros) parametros[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIN = Convert.ToString(pDataIN[0]);
            Registrar("ProgramLogin " + usuarioIN, false);
            if (usuarioIN == "")
            {
                pDataOUT = null;
                pStError = "Usuario vacio";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic " + pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo " + pArrPrograma.Length);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT " + pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa " + pDataIN[0]);
            empresa = Convert.ToString(pDataIN[0]);
            Console.WriteLine("La sesion de " + usuario + " toma la empresa " + empresa);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL " + pDataIN.Length);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
