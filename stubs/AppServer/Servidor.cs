// Stand-in del servidor de aplicaciones, que no se puede tener aquí: atiende el contrato IKNmNcicoWCF
// por net.tcp y calcula sus respuestas de lo que recibe, sin base de datos ni archivos.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KNmNcicoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKNmNcicoWCF
    {
        // Los registros de cada proveedor son de todo el servidor.
        static readonly Dictionary<string, List<object>> registros = new Dictionary<string, List<object>>();
        string usuario;
        object empresa;

        public static ServiceHost Abrir(string puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            SerializadorArreglos.Aplicar(host.AddServiceEndpoint(typeof(IKNmNcicoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKNmNcicoWCF"));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0]);
            Console.WriteLine("Servidor en el puerto " + args[0] + ". Enter para terminar.");
            Console.ReadLine();
            host.Close();
        }

        // Imprime la llamada y exige la sesión iniciada, salvo para ProgramLogin y BuscarFechaServidor.
        void Registrar(string operacion, params object[] entradas)
        {
            Console.WriteLine(operacion + " [" + usuario + "/" + empresa + "] " + Texto(entradas));
            if (usuario == null && operacion != "ProgramLogin" && operacion != "BuscarFechaServidor")
                throw new FaultException("Sesión no iniciada");
        }

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo != null)
                return "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
            if (valor is string)
                return "\"" + valor + "\"";
            return valor == null ? "null" : valor.ToString();
        }

        static string Dato(object[] datos, int indice)
        {
            return datos != null && datos.Length > indice ? Convert.ToString(datos[indice]) : "";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName))
                    registros[ProviderName] = new List<object>();
                registros[ProviderName].AddRange(Delta as object[] ?? new[] { Delta });
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object[] filas;
            lock (registros)
            {
                List<object> lista;
                registros.TryGetValue(ProviderName, out lista);
                filas = (lista ?? new List<object>()).Take(Count > 0 ? Count : int.MaxValue).ToArray();
            }
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (registros)
                return registros.Where(r => r.Value.Count > 0).Select(r => (object)r.Key).ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            pDataOUT = null;
            pStError = "Usuario o clave inválidos";
            if (Dato(pDataIN, 0) == "" || Dato(pDataIN, 1) == "")
                return 1;
            usuario = Dato(pDataIN, 0);
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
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
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(p + "|" + pStParams + "|" + pStTipUsua + "|" + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = "Sentencia vacía";
            if (Dato(pDataIN, 0) == "")
                return 1;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar("Procesar", pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar("Progreso", pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
