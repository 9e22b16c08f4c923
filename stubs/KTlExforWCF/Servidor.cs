// Stand-in for the KTlExforWCF back-end service: Kactus's real application server (DataSnap
// providers over its database) is not rebuilt. This one keeps records per provider in memory
// and works each answer out from its inputs, so that KTlExfor has a server to reach.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KTlExforBD.ServiceReference;

namespace KTlExforWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKTlExforWCF
    {
        private static readonly Dictionary<string, List<string>> g_Proveedores = new Dictionary<string, List<string>>();

        private string g_Usuario;
        private string g_Empresa;

        public static void Main(string[] args)
        {
            string lc_Direccion = args.Length > 0 ? args[0] : "net.tcp://localhost:8090/KTlExforWCF";
            Abrir(lc_Direccion);
            Console.WriteLine("Escuchando en " + lc_Direccion);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(string pDireccion)
        {
            var lc_Host = new ServiceHost(typeof(Servidor));
            lc_Host.AddServiceEndpoint(typeof(IKTlExforWCF), new NetTcpBinding(SecurityMode.None), pDireccion);
            lc_Host.Open();
            return lc_Host;
        }

        // Imprime la llamada y exige que la sesión haya ingresado.
        private void Llamada(string pOperacion, params object[] pEntradas)
        {
            Console.WriteLine(pOperacion + " " + Texto(pEntradas, " "));
            if (g_Usuario == null)
                throw new FaultException(pOperacion + ": la sesión no ha ingresado (ProgramLogin)");
        }

        private static string Texto(IEnumerable<object> pItems, string pSeparador)
        {
            return string.Join(pSeparador, pItems.Select(i => i is object[] ? "[" + Texto((object[])i, ",") + "]" : Convert.ToString(i)));
        }

        private static List<string> Registros(string pProveedor)
        {
            List<string> lc_Registros;
            if (!g_Proveedores.TryGetValue(pProveedor, out lc_Registros))
                throw new FaultException("Proveedor desconocido: " + pProveedor);
            return lc_Registros;
        }

        #region "Métodos de IAppServer"

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (g_Proveedores)
            {
                if (!g_Proveedores.ContainsKey(ProviderName))
                    g_Proveedores[ProviderName] = new List<string>();
                g_Proveedores[ProviderName].Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            lock (g_Proveedores)
            {
                var lc_Registros = Registros(ProviderName);
                var lc_Salida = Count >= 0 ? lc_Registros.Take(Count).ToList() : lc_Registros;
                RecsOut = lc_Salida.Count;
                return string.Join("\n", lc_Salida);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            return Texto(Data, "\n");
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (g_Proveedores)
                return string.Join("\n", g_Proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName);
            lock (g_Proveedores)
                return Registros(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType);
            lock (g_Proveedores)
                return Registros(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText);
            lock (g_Proveedores)
                Params = Registros(ProviderName).RemoveAll(r => r == CommandText);
        }

        #endregion

        #region "Métodos de IKTlExforWCF"

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Texto(pDataIN, " "));
            string lc_Usuario = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = new object[0];
            if (lc_Usuario == "")
            {
                pStError = "Debe indicar el usuario";
                return 1;
            }
            g_Usuario = lc_Usuario;
            pDataOUT = new object[] { lc_Usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(c => (object)(c + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN);
            g_Empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN);
            string lc_Sentencia = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = new object[0];
            if (lc_Sentencia == "")
            {
                pStError = "Debe indicar la sentencia SQL";
                return 1;
            }
            pDataOUT = new object[] { g_Empresa, lc_Sentencia };
            pStError = "";
            return 0;
        }

        #endregion
    }
}
