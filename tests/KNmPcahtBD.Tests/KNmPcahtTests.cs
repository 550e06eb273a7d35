using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmPcahtBD;
using Xunit;

namespace KNmPcahtBD.Tests
{
    // One class, so that its tests run one at a time: the stand-in's login is set per process.
    public class KNmPcahtTests : IDisposable
    {
        readonly string address;
        ServiceHost host;
        readonly KNmPcaht client = new KNmPcaht();

        public KNmPcahtTests()
        {
            // Port 0 lets the system choose a free port. The listener is stopped before the host
            // opens, so the host can take that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            address = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Open(address, "KNmPcahtWCF", "admin", "secreto");
            client.Set_Appserver(address, "KNmPcahtWCF");
        }

        public void Dispose()
        {
            client.Dispose();
            // Abort drops any open sessions at once. Several tests have already aborted or
            // replaced host, and the field always holds the latest one.
            host.Abort();
        }

        int Login(string password, out object dataOut, out string error)
        {
            return client.ProgramLogin(new object[] { "admin", password }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("secreto", out dataOut, out error));
        }

        object GetRecords(string provider, object filter, out int recsOut)
        {
            object owner = null;
            // Count -1 asks for every matching row, and CommandText is not used.
            return client.AS_GetRecords(provider, -1, out recsOut, 0, null, ref filter, ref owner);
        }

        void Store(string provider, string rows)
        {
            object owner = null;
            int errors;
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates(provider, rows, 0, out errors, ref owner));
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheServersError()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("otra", out dataOut, out error));
            Assert.Equal("Usuario o contraseña incorrectos", error);

            Assert.Equal(0, Login("secreto", out dataOut, out error));
            Assert.Equal(new object[] { "admin" }, dataOut);
            Assert.Equal("", error);

            host.Abort();
            // With the server gone, ProgramLogin reports failure with 1 rather than throwing.
            Assert.Equal(1, Login("secreto", out dataOut, out error));
        }

        [Fact]
        public void ApplyUpdatesThenGetRecords()
        {
            Login();
            Store("clientes", "ana;Bogota\nluis;Cali\n");

            int recsOut;
            object filter = "Cali";
            object owner = null;
            Assert.Equal("luis;Cali", client.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref filter, ref owner));
            Assert.Equal(1, recsOut);
            // The filter is passed by ref and is expected to come back as "" after the call.
            Assert.Equal("", filter);

            Assert.Equal("ana;Bogota\nluis;Cali", GetRecords("clientes", DBNull.Value, out recsOut));
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void ProviderCalls()
        {
            Login();
            Store("bodegas", "norte\nsur\nnorte");
            object owner = null;
            Assert.Contains("bodegas", ((string)client.AS_GetProviderNames()).Split('\n'));
            Assert.Equal(3, client.AS_GetParams("bodegas", ref owner));
            // Row indexes start at zero, so row 1 of norte, sur, norte is "sur".
            Assert.Equal("sur", client.AS_RowRequest("bodegas", 1, 0, ref owner));
            Assert.Equal("a,b", client.AS_DataRequest("bodegas", new object[] { "a", "b" }));
            Assert.Equal("", client.AS_DataRequest("bodegas", DBNull.Value));

            object removed = null;
            client.AS_Execute("bodegas", "norte", ref removed, ref owner);
            Assert.Equal(2, removed);
            int recsOut;
            Assert.Equal("sur", GetRecords("bodegas", "", out recsOut));
        }

        [Fact]
        public void GenericAndServerDate()
        {
            Login();
            object dataOut;
            Assert.Equal(2, client.Generic(new object[] { "x", 7 }, out dataOut));
            Assert.Equal(new object[] { "x", 7 }, dataOut);
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramCalls()
        {
            Login();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                client.ActualizarSalidas("P01");
                client.AsignaEmpresa(new object[] { "E9" });
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ActualizarSalidas P01", output.ToString());
            Assert.Contains("AsignaEmpresa E9", output.ToString());

            object dataOut;
            client.BuscarPathProgramaArreglo(new object[] { "A", "B" }, "?x", "T", "U", out dataOut);
            Assert.Equal(new object[] { "A?x", "B?x" }, dataOut);
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));

            Store("nomina", "uno\ndos");
            string error;
            Assert.Equal(0, client.EjecutarSQL(new object[] { "nomina" }, out dataOut, out error));
            Assert.Equal(new object[] { "uno", "dos" }, dataOut);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "ninguno" }, out dataOut, out error));
            Assert.Equal("Proveedor desconocido: ninguno", error);
        }

        [Fact]
        public void ServerFaultBecomesComException()
        {
            COMException e = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            Assert.StartsWith("Sesión no iniciada", e.Message);
        }

        [Fact]
        public void ReconnectsAndLogsInAgain()
        {
            Login();
            Store("ventas", "v1");
            ICommunicationObject before = (ICommunicationObject)typeof(KNmPcaht).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            host.Abort();
            host = AppServerService.Open(address, "KNmPcahtWCF", "admin", "secreto");
            int recsOut;
            Assert.Equal("v1", GetRecords("ventas", "", out recsOut));
            Assert.Equal(CommunicationState.Closed, before.State);

            host.Abort();
            // Restarting with another password makes the client's automatic re-login fail. The
            // server's login error then becomes the COMException message.
            host = AppServerService.Open(address, "KNmPcahtWCF", "admin", "cambiada");
            COMException e = Assert.Throws<COMException>(() => GetRecords("ventas", "", out recsOut));
            Assert.Equal("Usuario o contraseña incorrectos", e.Message);
        }

        [Fact]
        public void CallWithoutRetryFailsWhenTheServerIsGone()
        {
            Login();
            host.Abort();
            COMException e = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            // Here the client is expected to give up rather than reconnect, reporting the
            // inactivity message at the end of its error text.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            client.Dispose();
            COMException e = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            // After Dispose, a call is expected to fail with a COMException whose message begins
            // with the ObjectDisposedException type name.
            Assert.StartsWith(typeof(ObjectDisposedException).FullName, e.Message);
        }
    }
}
