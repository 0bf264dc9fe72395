/*
 * Tests KBpInsig end to end against the stub WCF service, hosted in the same process. xUnit builds
 * a new instance per test, so each test gets its own port, host and KBpInsig. Most tests call
 * Ingresar first because the stub rejects any call from a session that has not run ProgramLogin.
 * The stub's record and parameter dictionaries are static, so their data outlives both hosts and
 * tests; each test therefore uses its own provider name. The reconnection test restarts the host
 * to check which calls recover and which surface a timeout.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KBpInsigBD.Tests
{
    /// <summary>
    /// Cada prueba abre el servidor de prueba (stubs/KBpInsigWCF) en un puerto libre y usa KBpInsig como
    /// el cliente COM.
    /// </summary>
    public class KBpInsigTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KBpInsig kbp = new KBpInsig();
        /// <summary>
        /// Passed by ref to every AS_ call that takes owner data.
        /// </summary>
        private object owner = null;

        public KBpInsigTests()
        {
            // Binding to port 0 lets the OS choose a free loopback port, which is read and
            // released so the host can open on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KBpInsigWCF.Program.Abrir(puerto);
            Conectar();
        }

        private void Conectar()
        {
            kbp.Set_Appserver("net.tcp://localhost:" + puerto + "/", "KBpInsigWCF");
        }

        public void Dispose()
        {
            host.Close();
        }

        private void Ingresar()
        {
            object dataOut;
            string error;
            Assert.Equal(0, kbp.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        }

        private void ReiniciarServidor()
        {
            // A new host drops the session held by the old channel, but the static dictionaries
            // keep their data.
            host.Close();
            host = KBpInsigWCF.Program.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_AceptaRechazaYFallaSinArreglo()
        {
            object dataOut;
            string error;
            Assert.Equal(1, kbp.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Falta el usuario", error);
            Assert.Equal(0, kbp.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);
            // Passing a plain string where an array is expected must raise a COMException rather
            // than being wrapped.
            Assert.Throws<COMException>(() => kbp.ProgramLogin("ana", out dataOut, out error));
        }

        [Fact]
        public void SinIngresar_LlevaElTextoDelServidor()
        {
            COMException e = Assert.Throws<COMException>(() => kbp.AS_GetProviderNames());
            // The server's fault text, which names ProgramLogin, is expected to reach the
            // COMException message.
            Assert.Contains("ProgramLogin", e.Message);
        }

        [Fact]
        public void AS_ApplyUpdates_Y_AS_GetRecords()
        {
            Ingresar();
            int errores, recsOut;
            // The stub returns null here; the test expects KBpInsig to turn that into
            // DBNull.Value.
            Assert.Equal(DBNull.Value, kbp.AS_ApplyUpdates("Registros", new object[] { "a", 2 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = new object[] { "p" };
            Assert.Equal(new object[] { "a", 2 }, kbp.AS_GetRecords("Registros", -1, out recsOut, 0, null, ref parametros, ref owner));
            Assert.Equal(2, recsOut);
            // The ref Params is expected to come back as an empty string, not as the array that
            // was sent.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_GetProviderNames_Y_AS_Execute_Con_AS_GetParams()
        {
            Ingresar();
            int errores;
            // A non-array delta is stored by the stub as a one-element list; Contains is used
            // because other tests' providers share the static dictionary.
            kbp.AS_ApplyUpdates("Nombres", "x", 0, out errores, ref owner);
            Assert.Contains("Nombres", (object[])kbp.AS_GetProviderNames());
            object parametros = new object[] { "p", 1 };
            kbp.AS_Execute("Nombres", "UPDATE", ref parametros, ref owner);
            Assert.Equal(new object[] { "p", 1 }, kbp.AS_GetParams("Nombres", ref owner));
        }

        [Fact]
        public void AS_RowRequest_Y_AS_DataRequest()
        {
            Ingresar();
            Assert.Equal("fila", kbp.AS_RowRequest("Filas", "fila", 0, ref owner));
            // DBNull input is expected to reach the stub, which echoes it, as a one-element array
            // holding "".
            Assert.Equal(new object[] { "" }, kbp.AS_DataRequest("Filas", DBNull.Value));
        }

        [Fact]
        public void LlamadasDelPrograma()
        {
            Ingresar();
            object dataOut;
            string error;
            // DBNull input becomes { "" }, so the stub's length-based return is 1.
            Assert.Equal(1, kbp.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            // The stub returns its own DateTime.Now from the same machine, so a one-minute window
            // on either side is enough.
            Assert.InRange(kbp.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            kbp.BuscarPathProgramaArreglo(new object[] { "nomina" }, "-a", "U", "ana", out dataOut);
            // The stub appends ".exe " and the params: "nomina" plus "-a" gives "nomina.exe -a".
            Assert.Equal(new object[] { "nomina.exe -a" }, dataOut);
            Assert.Equal(3, kbp.GenerarRMT(new object[] { 1, 2, 3 }));
            kbp.AsignaEmpresa(new object[] { "E1" });
            Assert.Equal(0, kbp.EjecutarSQL(new object[] { "SELECT 1", "P", "BD", "" }, out dataOut, out error));
            // The second element is the company set by AsignaEmpresa earlier in this same session.
            Assert.Equal(new object[] { "SELECT 1", "E1" }, dataOut);
            Assert.Equal(1, kbp.EjecutarSQL(new object[] { "", "P", "BD", "" }, out dataOut, out error));
            Assert.Equal("El comando SQL esta vacio", error);
            // The stub writes to the console in-process, so Console.Out is redirected to capture
            // that output and then restored in finally.
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try { kbp.ActualizarSalidas("NM001"); }
            finally { Console.SetOut(consola); }
            Assert.Contains("NM001", salida.ToString());
        }

        [Fact]
        public void Reconexion_ReintentaEIngresaDeNuevo()
        {
            Ingresar();
            int errores, recsOut;
            object parametros = DBNull.Value, dataOut;
            string error;
            kbp.AS_ApplyUpdates("Reconexion", "a", 0, out errores, ref owner);
            ReiniciarServidor();
            // The record "a" survives the restart in the static dictionary. Since the new host
            // rejects sessions that have not logged in, success here also shows that KBpInsig
            // reconnected and logged in again on its own.
            Assert.Equal(new object[] { "a" }, kbp.AS_GetRecords("Reconexion", -1, out recsOut, 0, "", ref parametros, ref owner));
            // En Mono el canal viejo da TimeoutException, que AS_ApplyUpdates y EjecutarSQL no
            // reintentan: el servidor pudo haber aplicado ya la llamada. El cliente ingresa de nuevo.
            ReiniciarServidor();
            COMException e = Assert.Throws<COMException>(() => kbp.AS_ApplyUpdates("Reconexion", "b", 0, out errores, ref owner));
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            // After each expected timeout, the test reconnects and logs in again so that the next
            // restart tests a fresh session.
            Conectar();
            Ingresar();
            ReiniciarServidor();
            e = Assert.Throws<COMException>(() => kbp.EjecutarSQL(new object[] { "SELECT 1", "P", "BD", "" }, out dataOut, out error));
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            Conectar();
            Ingresar();
            ReiniciarServidor();
            // Generic is expected to fail with the same timeout message after a restart.
            e = Assert.Throws<COMException>(() => kbp.Generic(new object[] { 1 }, out dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Ingresar();
            kbp.Dispose();
            // The stub's BuscarFechaServidor does no login check, so this failure comes from the
            // closed channel, not from the session.
            Assert.Throws<COMException>(() => kbp.BuscarFechaServidor());
        }
    }
}
