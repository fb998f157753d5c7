/*
 * Exercises every public call of KBpMarak against a Servidor WCF host opened in this process on a
 * free loopback port. xUnit builds a new instance for each test, so the constructor opens a fresh
 * host and Dispose closes it. Conectar logs each client in first, because Servidor faults any call
 * but ProgramLogin on a session that has not logged in. The static Llamadas log and Servidor's
 * stored records are shared by all tests in the process, so each test uses its own user and
 * provider names.
 */
using KBpMarakWCF;
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KBpMarakBD.Tests
{
    /// <summary>
    /// Drives KBpMarak as the desktop host does, against the stand-in server started in this process.
    /// </summary>
    public class KBpMarakTests : IDisposable
    {
        /// <summary>
        /// Kept for the whole test, so the restart test can open a new host on the same port the
        /// existing clients point at.
        /// </summary>
        readonly int puerto;
        ServiceHost host;
        object owner = null, salida;
        string error;
        int n;

        public KBpMarakTests()
        {
            // Port 0 makes the OS pick a free port, and stopping the listener at once frees it for
            // Servidor to bind.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Iniciar(puerto);
        }

        public void Dispose() { host.Close(); }

        /// <summary>
        /// Points a new client at this host and logs it in, discarding the login result; the
        /// distinct user names keep each test's Llamadas entries apart.
        /// </summary>
        KBpMarak Conectar(string usuario)
        {
            KBpMarak kbp = new KBpMarak();
            kbp.Set_Appserver("localhost", puerto.ToString());
            kbp.ProgramLogin(new object[] { usuario }, out salida, out error);
            return kbp;
        }

        static bool Recibida(string llamada)
        {
            // Locks the same list that Servidor locks, because the service adds to it while
            // handling calls.
            lock (Servidor.Llamadas) return Servidor.Llamadas.Contains(llamada);
        }

        [Fact]
        public void Set_Appserver_AbreElCanalAlServidor()
        {
            KBpMarak kbp = new KBpMarak();
            kbp.Set_Appserver("localhost", puerto.ToString());
            // Servidor logs a login with its user name, so this entry shows the call went through
            // the channel that Set_Appserver opened.
            kbp.ProgramLogin(new object[] { "conecta" }, out salida, out error);
            Assert.True(Recibida("ProgramLogin conecta"));
        }

        [Fact]
        public void ProgramLogin_DevuelveResultadoDatosYError()
        {
            KBpMarak kbp = Conectar("ana");
            Assert.Equal(0, kbp.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal("", error);

            // An empty user name makes Servidor return 1 with the text Usuario vacio and no data.
            Assert.Equal(1, kbp.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Equal("Usuario vacio", error);

            // With the host closed, no exception is expected: the result is 0, the failure text
            // comes back in error and the data out is the boxed integer 0.
            host.Close();
            Assert.Equal(0, kbp.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.NotEmpty(error);
            Assert.Equal(0, salida);
        }

        [Fact]
        public void AS_GetRecords_DevuelveLosRegistrosYVaciaParams()
        {
            KBpMarak kbp = Conectar("lector");
            kbp.AS_ApplyUpdates("Lectura", "1;Ana", 0, out n, ref owner);
            kbp.AS_ApplyUpdates("Lectura", "2;Luis", 0, out n, ref owner);
            object param = DBNull.Value;
            // Count -1 returns all rows, which Servidor joins with a newline in insertion order;
            // the DBNull Params passed in is expected back as an empty string.
            Assert.Equal("1;Ana\n2;Luis", kbp.AS_GetRecords("Lectura", -1, out n, 0, null, ref param, ref owner));
            Assert.Equal(2, n);
            Assert.Equal("", param);
        }

        [Fact]
        public void AS_ApplyUpdates_GuardaElRegistroYDevuelveDBNull()
        {
            KBpMarak kbp = Conectar("escritor");
            // Servidor returns null here, and the client is expected to hand that back as
            // DBNull.Value with ErrorCount 0.
            Assert.Equal(DBNull.Value, kbp.AS_ApplyUpdates("Escritura", "1;Ana", 0, out n, ref owner));
            Assert.Equal(0, n);
            object param = "";
            Assert.Equal("1;Ana", kbp.AS_GetRecords("Escritura", -1, out n, 0, "", ref param, ref owner));
        }

        [Fact]
        public void AS_GetProviderNames_DevuelveLosProveedores()
        {
            KBpMarak kbp = Conectar("nombres");
            kbp.AS_ApplyUpdates("Nombres", "1", 0, out n, ref owner);
            // Provider lists are shared by all tests, so other providers may appear and only
            // membership is checked.
            Assert.Contains("Nombres", ((string)kbp.AS_GetProviderNames()).Split('\n'));
        }

        [Fact]
        public void AS_Execute_YAS_GetParams_DevuelvenParamsYOwnerData()
        {
            KBpMarak kbp = Conectar("ejecutor");
            object param = "a=1";
            owner = "dueno";
            // Servidor stores Params under the provider name and AS_GetParams returns it; both ref
            // arguments are expected unchanged by the round trip.
            kbp.AS_Execute("Parametros", "ACTUALIZA", ref param, ref owner);
            Assert.Equal("a=1", param);
            Assert.Equal("dueno", owner);
            Assert.Equal("a=1", kbp.AS_GetParams("Parametros", ref owner));
            Assert.Equal("dueno", owner);
        }

        [Fact]
        public void AS_DataRequest_EnviaLosDatosYDBNullComoCadenaVacia()
        {
            KBpMarak kbp = Conectar("datos");
            Assert.Equal("a,b", kbp.AS_DataRequest("Datos", new object[] { "a", "b" }));
            // DBNull.Value is expected to reach Servidor as a one-element array, as the logged
            // length 1 shows, whose element joins to an empty string.
            Assert.Equal("", kbp.AS_DataRequest("DatosNulos", DBNull.Value));
            Assert.True(Recibida("AS_DataRequest DatosNulos 1"));
        }

        [Fact]
        public void AS_RowRequest_DevuelveLaFila()
        {
            KBpMarak kbp = Conectar("filas");
            kbp.AS_ApplyUpdates("Filas", "1;Ana", 0, out n, ref owner);
            kbp.AS_ApplyUpdates("Filas", "2;Luis", 0, out n, ref owner);
            // Servidor returns the rows that start with the Row value, so 2 picks only 2;Luis.
            Assert.Equal("2;Luis", kbp.AS_RowRequest("Filas", "2", 0, ref owner));
        }

        [Fact]
        public void Generic_DevuelveResultadoYDatosYDBNullComoCadenaVacia()
        {
            KBpMarak kbp = Conectar("generico");
            Assert.Equal(2, kbp.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "a", "b" }, salida);
            // Servidor echoes the data and returns its length, so DBNull.Value sent as the
            // one-element array {""} gives 1.
            Assert.Equal(1, kbp.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            DateTime fecha = Conectar("fecha").BuscarFechaServidor();
            // Host and test share one clock, so one minute allows for the round trip.
            Assert.True(Math.Abs((fecha - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            Conectar("salidas").ActualizarSalidas("PROG12");
            Assert.True(Recibida("ActualizarSalidas PROG12"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            Conectar("rutas").BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x=1", "ADM", "ana", out salida);
            // Each program becomes TipUsua/CodUsua/program?params, so P1 with ADM, ana and x=1
            // gives ADM/ana/P1?x=1.
            Assert.Equal(new object[] { "ADM/ana/P1?x=1", "ADM/ana/P2?x=1" }, salida);
        }

        [Fact]
        public void GenerarRMT_DevuelveElResultadoDelServidor()
        {
            Assert.Equal(3, Conectar("rmt").GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa_LlegaAlServidor()
        {
            Conectar("empresa").AsignaEmpresa(new object[] { "EMP15" });
            Assert.True(Recibida("AsignaEmpresa EMP15"));
        }

        [Fact]
        public void EjecutarSQL_DevuelveResultadoDatosYError()
        {
            // Servidor echoes the statement array, returns its length 1 and an empty error.
            Assert.Equal(1, Conectar("sql").EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void TrasReiniciarElServidor_ReintentanSoloLosQueReconectan()
        {
            KBpMarak lee = Conectar("lee"), actualiza = Conectar("actualiza"), sql = Conectar("sql2"),
                ejecuta = Conectar("ejecuta"), generico = Conectar("generico2");
            // Servidor keeps records in static fields, so this row survives the restart below.
            lee.AS_ApplyUpdates("Reconexion", "1;Ana", 0, out n, ref owner);
            host.Close();
            // The same port keeps the five clients pointed at the new host, but their sessions,
            // and the login Servidor holds for each session, are gone.
            host = Servidor.Iniciar(puerto);

            object param = "";
            Assert.Equal("1;Ana", lee.AS_GetRecords("Reconexion", -1, out n, 0, "", ref param, ref owner));
            // A timeout reconnects, but an update or a statement is not sent twice.
            Assert.Throws<COMException>(() => actualiza.AS_ApplyUpdates("Reconexion", "2;Luis", 0, out n, ref owner));
            Assert.Equal(DBNull.Value, actualiza.AS_ApplyUpdates("Reconexion", "2;Luis", 0, out n, ref owner));
            // Exactly two rows show that the failed first update stored nothing and the second
            // stored its row once.
            Assert.Equal("1;Ana\n2;Luis", lee.AS_GetRecords("Reconexion", -1, out n, 0, "", ref param, ref owner));
            Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(1, sql.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            // For AS_Execute and Generic only the first call after the restart is made, and both
            // are expected to throw.
            Assert.Throws<COMException>(() => ejecuta.AS_Execute("Reconexion", "", ref param, ref owner));
            Assert.Throws<COMException>(() => generico.Generic(new object[] { "a" }, out salida));
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            object param = "";
            // Servidor faults on an unknown provider; the client is expected to raise COMException
            // with the fault text in its message.
            COMException e = Assert.Throws<COMException>(() =>
                Conectar("falla").AS_GetRecords("NoExiste", -1, out n, 0, "", ref param, ref owner));
            Assert.Contains("Proveedor desconocido: NoExiste", e.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KBpMarak kbp = Conectar("cierra");
            kbp.Dispose();
            Assert.Throws<COMException>(() => kbp.BuscarFechaServidor());
        }
    }
}
