// Stand-in for the remote application server, which cannot be had here. It implements
// IAppServerService over net.tcp on this machine, one service instance per session, and keeps
// its providers as named tables of text rows in memory. Start it as
//   mono AppServer.exe ADDRESS NAME USER PASSWORD
// It runs until Enter or the end of its input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    // Mono's WCF sends a FaultException's text to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static string user, password;
        static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        bool loggedIn;

        /// <summary>Opens the service at net.tcp://address/name, accepting this user and password.</summary>
        public static ServiceHost Open(string address, string name, string loginUser, string loginPassword)
        {
            user = loginUser;
            password = loginPassword;
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/" + name);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(args[0], args[1], args[2], args[3]);
            Console.WriteLine("Escuchando en net.tcp://" + args[0] + "/" + args[1]);
            Console.ReadLine();
            host.Close();
        }

        void Call(string operation, params object[] values)
        {
            Console.WriteLine((operation + " " + string.Join(" ", values)).TrimEnd());
            if (!loggedIn)
                throw new FaultException("Sesión no iniciada: ingrese con ProgramLogin antes de " + operation);
        }

        static List<string> Rows(string providerName)
        {
            lock (providers)
            {
                List<string> rows;
                if (!providers.TryGetValue(providerName, out rows))
                    throw new FaultException("Proveedor desconocido: " + providerName);
                return rows.ToList();
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName);
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                    providers[ProviderName] = new List<string>();
                providers[ProviderName].AddRange(Convert.ToString(Delta).Split('\n').Where(row => row != ""));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Params[0]);
            string filter = Convert.ToString(Params[0]);
            IEnumerable<string> found = Rows(ProviderName).Where(row => row.Contains(filter));
            if (Count >= 0)
                found = found.Take(Count);
            RecsOut = found.Count();
            return string.Join("\n", found);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (providers)
                return string.Join("\n", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            return Rows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row);
            return Rows(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText);
            Rows(ProviderName);
            lock (providers)
                Params = providers[ProviderName].RemoveAll(row => row == CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            loggedIn = Convert.ToString(pDataIN[0]) == user && Convert.ToString(pDataIN[1]) == password;
            pDataOUT = loggedIn ? new object[] { user } : new object[0];
            pStError = loggedIn ? "" : "Usuario o contraseña incorrectos";
            return loggedIn ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(program + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            string providerName = Convert.ToString(pDataIN[0]);
            lock (providers)
            {
                List<string> rows;
                bool known = providers.TryGetValue(providerName, out rows);
                pDataOUT = known ? rows.ToArray<object>() : new object[0];
                pStError = known ? "" : "Proveedor desconocido: " + providerName;
                return known ? 0 : 1;
            }
        }
    }
}
