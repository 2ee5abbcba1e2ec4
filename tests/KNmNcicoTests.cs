/*
 * Runs KNmNcico against an in-process Servidor on a free loopback port. It checks each call's
 * result, the out and ref values the client hands back, and the lines Servidor logs to the
 * captured console. xUnit builds a new instance per test, so the constructor opens a fresh host
 * and client and Dispose closes the host. Entrar logs in first where a session is needed,
 * Reiniciar drops open sessions while Servidor's static records survive, and Detener makes a call
 * outlast the client's timeout. The text in salida is the proof of what reached the server and how
 * many times.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using Xunit;

// Las pruebas reinician el servidor en su puerto: ninguna corre a la par de otra.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmNcicoBD.Tests
{
    public class KNmNcicoTests : IDisposable
    {
        readonly string puerto;
        readonly StringWriter salida = new StringWriter();
        ServiceHost host;
        readonly KNmNcico kn;

        public KNmNcicoTests()
        {
            // Binding to port 0 lets the OS pick a free port, which is read and released so
            // Servidor can open on it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            // Redirected before the host opens, so every line Servidor logs lands in salida for
            // the assertions.
            Console.SetOut(salida);
            host = Servidor.Abrir(puerto);
            kn = new KNmNcico();
            kn.Set_Appserver("localhost", puerto);
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// A second logged-in client on the same server, for tests that need more than one session.
        /// </summary>
        KNmNcico Conectado()
        {
            KNmNcico nuevo = new KNmNcico();
            nuevo.Set_Appserver("localhost", puerto);
            Entrar(nuevo);
            return nuevo;
        }

        static void Entrar(KNmNcico cliente)
        {
            object datos;
            string error;
            // Both values must be non-empty, or Servidor's ProgramLogin returns 1.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        // Detiene el registro del servidor, y con él la llamada, más de lo que kn espera la respuesta.
        void Detener()
        {
            ((IContextChannel)typeof(KNmNcico).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kn)).OperationTimeout = TimeSpan.FromSeconds(1);
            // Waiting for tomada ensures the writer is already held when Detener returns;
            // otherwise the next call could log before the thread takes it.
            ManualResetEvent tomada = new ManualResetEvent(false);
            // Holding for 2500 ms against a 1 s OperationTimeout makes the client give up while
            // the server call is still blocked in its logging, and the server finishes it
            // afterwards.
            new Thread(() => { lock (Console.Out) { tomada.Set(); Thread.Sleep(2500); } }).Start();
            tomada.WaitOne();
        }

        void Reiniciar()
        {
            // Closing the host ends every server session; the static registros dictionary is kept.
            host.Close();
            host = Servidor.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_RechazaClaveVaciaYAceptaUsuario()
        {
            object datos;
            string error;
            // The empty key makes Servidor return 1 with its error text.
            Assert.Equal(1, kn.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Usuario o clave inválidos", error);
            Assert.Equal(0, kn.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
        }

        [Fact]
        public void RegistrosDelProveedor()
        {
            Entrar(kn);
            int errores, cuenta;
            object owner = null;
            object parametros = new object[] { 1 };
            // Servidor returns null here, and the client is expected to hand back DBNull.Value.
            Assert.Equal(DBNull.Value, kn.AS_ApplyUpdates("clientes", new object[] { "uno", "dos" }, 0, out errores, ref owner));
            // Count -1 means no limit in Servidor, so both stored records return.
            Assert.Equal(new object[] { "uno", "dos" }, kn.AS_GetRecords("clientes", -1, out cuenta, 0, "SELECT", ref parametros, ref owner));
            Assert.Equal(2, cuenta);
            // Servidor never assigns Params, yet the client is expected to leave an empty string
            // in parametros.
            Assert.Equal("", parametros);
            // Only providers with at least one record are listed.
            Assert.Contains("clientes", (object[])kn.AS_GetProviderNames());
        }

        [Fact]
        public void PeticionesDelProveedor()
        {
            Entrar(kn);
            object owner = "dueño";
            Assert.Equal("dueño", kn.AS_GetParams("p", ref owner));
            Assert.Equal("fila", kn.AS_RowRequest("p", "fila", 1, ref owner));
            Assert.Equal(new object[] { "dato" }, kn.AS_DataRequest("p", new object[] { "dato" }));
            object parametros = "x";
            kn.AS_Execute("p", "ejecutar", ref parametros, ref owner);
            // Log format: operation, [user/company] with the unset company printed empty, then the
            // arguments with strings quoted; Params "x" arrives as a plain string here.
            Assert.Contains("AS_Execute [ana/] {\"p\", \"ejecutar\", \"x\", \"dueño\"}", salida.ToString());
        }

        [Fact]
        public void Generic_DevuelveLaRespuesta()
        {
            Entrar(kn);
            object datos;
            Assert.Equal(2, kn.Generic(new object[] { "a", 1 }, out datos));
            Assert.Equal(new object[] { "a", 1 }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFecha()
        {
            // Needs no login; a one-minute window on each side allows for clock reads on both
            // ends.
            Assert.InRange(kn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LlamadasDelPrograma()
        {
            Entrar(kn);
            kn.AsignaEmpresa(new object[] { "01" });
            kn.ActualizarSalidas("NM001");
            // The company set by AsignaEmpresa now shows after the slash in the log.
            Assert.Contains("ActualizarSalidas [ana/01] {\"NM001\"}", salida.ToString());
            Assert.Equal(3, kn.GenerarRMT(new object[] { 1, 2, 3 }));
            object rutas;
            kn.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "A", "ana", out rutas);
            // Each program name is joined with the three strings by "|".
            Assert.Equal(new object[] { "NM001|p|A|ana", "NM002|p|A|ana" }, rutas);
        }

        [Fact]
        public void EjecutarSQL_DevuelveFilasYError()
        {
            Entrar(kn);
            object datos;
            string error;
            Assert.Equal(0, kn.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
            // An empty statement makes Servidor return 1 with "Sentencia vacía".
            Assert.Equal(1, kn.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia vacía", error);
        }

        [Fact]
        public void ProcesarYProgreso()
        {
            Entrar(kn);
            object datos;
            string error;
            Assert.Equal(0, kn.Procesar(new object[] { "proceso" }, out datos, out error));
            Assert.Equal(new object[] { "proceso" }, datos);
            Assert.Equal(0, kn.Progreso(new object[] { 7 }, out datos, out error));
            Assert.Equal(new object[] { 7 }, datos);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            kn.Dispose();
            // After Dispose a call fails as COMException.
            Assert.Throws<COMException>(() => kn.BuscarFechaServidor());
        }

        [Fact]
        public void EnvuelveLoQueMandaElClienteCOM()
        {
            Entrar(kn);
            object datos, owner = null, parametros = DBNull.Value;
            int cuenta;
            // Servidor returns the array length and echoes it, so 1 and {""} show that
            // DBNull.Value was sent as a one-element array holding "".
            Assert.Equal(1, kn.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
            Assert.Equal(new object[] { "" }, kn.AS_DataRequest("p", DBNull.Value));
            kn.AS_GetRecords("vacio", 0, out cuenta, 0, null, ref parametros, ref owner);
            parametros = 5;
            kn.AS_GetRecords("vacio", 0, out cuenta, 0, null, ref parametros, ref owner);
            // In the log, null CommandText arrived as "", DBNull Params as {""} and the value 5 as
            // {5}.
            Assert.Contains("AS_GetRecords [ana/] {\"vacio\", 0, 0, \"\", {\"\"}, null}", salida.ToString());
            Assert.Contains("AS_GetRecords [ana/] {\"vacio\", 0, 0, \"\", {5}, null}", salida.ToString());
            // AS_DataRequest, unlike the Params of AS_GetRecords, does not wrap a non-array value;
            // it gets an InvalidCastException.
            Assert.Throws<InvalidCastException>(() => kn.AS_DataRequest("p", 5));
        }

        [Fact]
        public void SinSesion_LanzaCOMExceptionConElTextoDelServidor()
        {
            // kn never logged in, so Servidor's FaultException text must survive in the client's
            // COMException.
            COMException ex = Assert.Throws<COMException>(() => kn.GenerarRMT(new object[] { 1 }));
            Assert.Contains("Sesión no iniciada", ex.Message);
        }

        [Fact]
        public void Reconecta_ReintentaConElLoginGuardado()
        {
            Entrar(kn);
            int errores, cuenta;
            object datos, owner = null, parametros = DBNull.Value;
            string error;
            // Mono da la sesión caída como tiempo vencido: AS_ApplyUpdates y EjecutarSQL reconectan sin repetir.
            Reiniciar();
            Assert.Throws<COMException>(() => kn.AS_ApplyUpdates("reconexion", new object[] { "r" }, 0, out errores, ref owner));
            // The repeat succeeds on a new session, so the client logged in again.
            Assert.Equal(DBNull.Value, kn.AS_ApplyUpdates("reconexion", new object[] { "r" }, 0, out errores, ref owner));
            Reiniciar();
            // The one "r" shows the update was stored once; this read succeeds right after a
            // restart without throwing.
            Assert.Equal(new object[] { "r" }, kn.AS_GetRecords("reconexion", 0, out cuenta, 0, "", ref parametros, ref owner));
            Reiniciar();
            Assert.Throws<COMException>(() => kn.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            // As with AS_ApplyUpdates, only the second try goes through.
            Assert.Equal(0, kn.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Reiniciar();
            // Progreso reconnects and retries within the same call.
            Assert.Equal(0, kn.Progreso(new object[] { 7 }, out datos, out error));
            Assert.Equal(new object[] { 7 }, datos);
        }

        [Fact]
        public void TiempoVencido_NoRepiteLoQueElServidorHace()
        {
            Entrar(kn);
            int errores, cuenta;
            object datos, owner = null, parametros = "";
            string error;
            Detener();
            Assert.Throws<COMException>(() => kn.AS_ApplyUpdates("vencido", new object[] { "v" }, 0, out errores, ref owner));
            // The timed-out update still ran once on the server and was not resent.
            Assert.Equal(new object[] { "v" }, kn.AS_GetRecords("vencido", 0, out cuenta, 0, "", ref parametros, ref owner));
            Detener();
            Assert.Throws<COMException>(() => kn.EjecutarSQL(new object[] { "UPDATE t" }, out datos, out error));
            // Needs no session; its logging waits on the writer Detener held.
            kn.BuscarFechaServidor();
            // Exactly one logged EjecutarSQL line means the timed-out statement was not sent
            // again.
            Assert.Single(salida.ToString().Split('\n'), l => l.StartsWith("EjecutarSQL"));
        }

        [Fact]
        public void SinReintento_RespondenSegunSuCodigo()
        {
            // Mono no atiende una sesión nueva mientras otra abierta no ha llamado: kn entra primero.
            Entrar(kn);
            // Both log in before the restart, so each meets a dropped session on its next call.
            KNmNcico procesar = Conectado(), login = Conectado();
            object datos;
            string error;
            Reiniciar();
            // Generic reports the dropped session as an exception.
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => kn.Generic(new object[] { 1 }, out datos)).Message);
            Assert.Equal(0, procesar.Procesar(new object[] { 1 }, out datos, out error));
            Assert.NotEqual("", error);
            // Procesar and ProgramLogin instead return 0 with an error text, and ProgramLogin
            // gives 0 as its data.
            Assert.Equal(0, login.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(0, datos);
            Assert.NotEqual("", error);
        }
    }
}
