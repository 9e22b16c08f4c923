/*
 * Runs KTlExfor against the in-memory KTlExforWCF server, which each test opens in this process on
 * a free loopback port and aborts in Dispose. xUnit builds a new instance for each test, so each
 * test gets its own host and its own provider name. The records, though, live in the server's
 * static dictionary, which every host in the process shares. Crear binds a client to the host and
 * Conectar also logs it in, because the server rejects every call except ProgramLogin on a session
 * that has not logged in.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KTlExforBD;
using Xunit;

namespace KTlExforBD.Tests
{
    // KTlExfor unido como lo une el cliente Delphi (Set_Appserver y ProgramLogin),
    // frente al servidor KTlExforWCF de stubs/ alojado en este proceso.
    public class KTlExforTests : IDisposable
    {
        private readonly string g_Servidor = "localhost:" + PuertoLibre();
        private ServiceHost g_Host;
        /// <summary>
        /// A provider name made new for each test keeps other tests' records out of the counts and
        /// reads below. This matters because the server's store is static and outlives each host.
        /// </summary>
        private readonly string g_Proveedor = "Prov" + Guid.NewGuid().ToString("N");

        public KTlExforTests()
        {
            g_Host = KTlExforWCF.Servidor.Abrir("net.tcp://" + g_Servidor + "/KTlExforWCF");
        }

        public void Dispose()
        {
            // This aborts whichever host is current, including the one the restart test reopens.
            g_Host.Abort();
        }

        /// <summary>
        /// Binding to port 0 lets the system pick a port. The listener then frees it at once so the
        /// host can take it.
        /// </summary>
        private static int PuertoLibre()
        {
            var lc_Listener = new TcpListener(IPAddress.Loopback, 0);
            lc_Listener.Start();
            int lc_Puerto = ((IPEndPoint)lc_Listener.LocalEndpoint).Port;
            lc_Listener.Stop();
            return lc_Puerto;
        }

        private KTlExfor Crear()
        {
            var lc_Servidor = new KTlExfor();
            lc_Servidor.Set_Appserver(g_Servidor, "KTlExforWCF");
            return lc_Servidor;
        }

        private KTlExfor Conectar()
        {
            var lc_Servidor = Crear();
            object lc_DataOut;
            string lc_Error;
            Assert.Equal(0, lc_Servidor.ProgramLogin(new object[] { "juan", "clave" }, out lc_DataOut, out lc_Error));
            return lc_Servidor;
        }

        private object Guardar(KTlExfor pServidor, string pRegistro)
        {
            int lc_Errores;
            object lc_OwnerData = null;
            // The server appends the string form of the delta to the provider's list and creates
            // that list on the first save.
            return pServidor.AS_ApplyUpdates(g_Proveedor, pRegistro, 0, out lc_Errores, ref lc_OwnerData);
        }

        private object Leer(KTlExfor pServidor, int pCount, ref object pParams, out int pRecsOut)
        {
            object lc_OwnerData = null;
            // A Count of -1 returns every record; otherwise the server takes the first Count
            // records.
            return pServidor.AS_GetRecords(g_Proveedor, pCount, out pRecsOut, 0, null, ref pParams, ref lc_OwnerData);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
        {
            var lc_Servidor = Crear();
            object lc_DataOut;
            string lc_Error;
            Assert.Equal(0, lc_Servidor.ProgramLogin(new object[] { "juan", "clave" }, out lc_DataOut, out lc_Error));
            Assert.Equal(new object[] { "juan" }, (object[])lc_DataOut);
            // An empty user gives 1 and the error text. The session keeps the user from the
            // earlier successful login.
            Assert.Equal(1, lc_Servidor.ProgramLogin(new object[] { "", "clave" }, out lc_DataOut, out lc_Error));
            Assert.Equal("Debe indicar el usuario", lc_Error);
        }

        [Fact]
        public void AS_GetRecords_LeeLoGuardadoHastaCount()
        {
            var lc_Servidor = Conectar();
            foreach (var lc_Registro in new[] { "Ana", "Luis", "Eva" })
                Guardar(lc_Servidor, lc_Registro);
            object lc_Params = "x";
            int lc_RecsOut;
            // With three records saved, Take(2) gives the first two joined by a newline, and
            // RecsOut reports 2.
            Assert.Equal("Ana\nLuis", Leer(lc_Servidor, 2, ref lc_Params, out lc_RecsOut));
            Assert.Equal(2, lc_RecsOut);
            // The "x" sent in Params is expected back as an empty string.
            Assert.Equal("", lc_Params);
        }

        [Fact]
        public void Proveedores_NombresParametrosFilaDatosYExecute()
        {
            var lc_Servidor = Conectar();
            Guardar(lc_Servidor, "Ana");
            Guardar(lc_Servidor, "Luis");
            object lc_OwnerData = null;
            // The check uses Contains because the static store also holds providers from other
            // tests.
            Assert.Contains(g_Proveedor, ((string)lc_Servidor.AS_GetProviderNames()).Split('\n'));
            Assert.Equal(2, lc_Servidor.AS_GetParams(g_Proveedor, ref lc_OwnerData));
            // Row 1 is zero-based, so it picks the second record saved.
            Assert.Equal("Luis", lc_Servidor.AS_RowRequest(g_Proveedor, 1, 0, ref lc_OwnerData));
            Assert.Equal("a\nb", lc_Servidor.AS_DataRequest(g_Proveedor, new object[] { "a", "b" }));
            object lc_Params = null;
            // Execute removes every record equal to CommandText and returns the count removed in
            // Params. Here that is 1, which leaves one record.
            lc_Servidor.AS_Execute(g_Proveedor, "Ana", ref lc_Params, ref lc_OwnerData);
            Assert.Equal(1, lc_Params);
            Assert.Equal(1, lc_Servidor.AS_GetParams(g_Proveedor, ref lc_OwnerData));
        }

        [Fact]
        public void Generic_DevuelveLosDatosDelServidor()
        {
            object lc_DataOut;
            // The server echoes its input and returns its length, which is 2 here.
            Assert.Equal(2, Conectar().Generic(new object[] { "a", 7 }, out lc_DataOut));
            Assert.Equal(new object[] { "a", 7 }, (object[])lc_DataOut);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            // The server runs in this process, so its clock is this one, and the window allows one
            // minute either way.
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            object lc_DataOut;
            Conectar().BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-p", "A", "juan", out lc_DataOut);
            // Each program code becomes the code plus ".exe " plus the parameter string.
            Assert.Equal(new object[] { "NM001.exe -p", "NM002.exe -p" }, (object[])lc_DataOut);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaRespuestaDelServidor()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_UsaLaEmpresaAsignadaODevuelveElError()
        {
            var lc_Servidor = Conectar();
            // The company is kept on this session only, so EjecutarSQL has to go through the same
            // KTlExfor to get it back ahead of the sentence.
            lc_Servidor.AsignaEmpresa(new object[] { "EMP01" });
            object lc_DataOut;
            string lc_Error;
            Assert.Equal(0, lc_Servidor.EjecutarSQL(new object[] { "SELECT 1" }, out lc_DataOut, out lc_Error));
            Assert.Equal(new object[] { "EMP01", "SELECT 1" }, (object[])lc_DataOut);
            Assert.Equal(1, lc_Servidor.EjecutarSQL(new object[] { "" }, out lc_DataOut, out lc_Error));
            Assert.Equal("Debe indicar la sentencia SQL", lc_Error);
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            var lc_Servidor = Conectar();
            var lc_Salida = new StringWriter();
            var lc_Anterior = Console.Out;
            // The server writes each call to the console of this process, so redirecting it
            // captures the call. The finally block restores the writer even if the call fails.
            Console.SetOut(lc_Salida);
            try
            {
                lc_Servidor.ActualizarSalidas("NM001");
            }
            finally
            {
                Console.SetOut(lc_Anterior);
            }
            Assert.Contains("ActualizarSalidas NM001", lc_Salida.ToString());
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            var lc_Servidor = Conectar();
            lc_Servidor.Dispose();
            // After Dispose, any call fails as a COMException.
            Assert.Throws<COMException>(() => lc_Servidor.BuscarFechaServidor());
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            var lc_Servidor = Crear();
            // Without a login the server faults, and its text has to reach the COMException
            // message.
            var lc_Error = Assert.Throws<COMException>(() => lc_Servidor.AS_GetProviderNames());
            Assert.Contains("la sesión no ha ingresado", lc_Error.Message);
        }

        [Fact]
        public void ServidorReiniciado_AS_GetRecordsReconectaYLosDemasAvisanInactividad()
        {
            var lc_Lector = Conectar();
            var lc_Otro = Conectar();
            var lc_Escritor = Conectar();
            var lc_Consulta = Conectar();
            Guardar(lc_Lector, "Ana");
            // Reopening at the same address starts new sessions with no user logged in. The static
            // store still holds "Ana", and g_Host is replaced so Dispose aborts the new host.
            g_Host.Abort();
            g_Host = KTlExforWCF.Servidor.Abrir("net.tcp://" + g_Servidor + "/KTlExforWCF");
            // Tras el tiempo agotado la actualización y el SQL no se reenvían: el servidor pudo haberlos hecho.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => Guardar(lc_Escritor, "Luis")).Message);
            object lc_DataOut;
            string lc_StError;
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => lc_Consulta.EjecutarSQL(new object[] { "SELECT 1" }, out lc_DataOut, out lc_StError)).Message);
            object lc_Params = "";
            int lc_RecsOut;
            // The channel from before the restart is gone. A new session rejects calls until
            // ProgramLogin runs, so this successful read shows that the reconnect logs in again
            // before reading.
            Assert.Equal("Ana", Leer(lc_Lector, -1, ref lc_Params, out lc_RecsOut));
            // This call still fails after the reader has reconnected, so the reconnect belongs to
            // one instance and is made only for AS_GetRecords.
            var lc_Error = Assert.Throws<COMException>(() => lc_Otro.AS_GetProviderNames());
            Assert.Contains("El tiempo de inactividad ha sido superado", lc_Error.Message);
        }

        [Fact]
        public void DBNull_LlegaAlServidorComoVacio()
        {
            var lc_Servidor = Conectar();
            // The server returns null, but KTlExfor must hand back the DBNull.Value instance
            // itself.
            Assert.Same(DBNull.Value, Guardar(lc_Servidor, "Ana"));
            object lc_Params = DBNull.Value;
            int lc_RecsOut;
            Assert.Equal("Ana", Leer(lc_Servidor, -1, ref lc_Params, out lc_RecsOut));
            Assert.Equal("", lc_Params);
            Assert.Equal("", lc_Servidor.AS_DataRequest(g_Proveedor, DBNull.Value));
            object lc_DataOut;
            // The server echoes its input and returns its length. A result of 1 therefore means
            // DBNull reached it as a one-element array, whose element comes back as an empty
            // string.
            Assert.Equal(1, lc_Servidor.Generic(DBNull.Value, out lc_DataOut));
            Assert.Equal(new object[] { "" }, (object[])lc_DataOut);
        }
    }
}
