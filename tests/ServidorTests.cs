/*
 * The Servidor fixture starts LicenceServer's listener on a free loopback port, which each test
 * class shares through IClassFixture and which closes on Dispose. That server answers every
 * request with 401. So these tests check how WSClientApp and ClienteHTTP report a refusal: error
 * texts, null results, signed Unauthorized proxy responses, and a SalirAsync callback that still
 * runs.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvvaRex;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Arranca el sustituto de los servidores de licencias en un puerto libre de loopback.
    /// </summary>
    public class Servidor : IDisposable
    {
        /// <summary>
        /// The initializer runs before the constructor, so Host already holds its port when Iniciar
        /// binds it.
        /// </summary>
        public readonly string Host = "http://127.0.0.1:" + PuertoLibre() + "/";
        private readonly HttpListener listener;

        public Servidor()
        {
            listener = LicenceServer.Program.Iniciar(Host);
        }

        public static int PuertoLibre()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped at once so
            // HttpListener can bind that port.
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int puerto = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return puerto;
        }

        /// <summary>
        /// Closing makes the server thread's GetContext throw, which ends its loop.
        /// </summary>
        public void Dispose() => listener.Close();
    }

    public class WSClientAppTests : IClassFixture<Servidor>
    {
        private readonly WSClientApp ws;

        public WSClientAppTests(Servidor s)
        {
            ws = new WSClientApp(new Uri(s.Host), "AB-12", "id");
        }

        [Fact]
        public void PingToWS_Rechazado()
        {
            Assert.StartsWith("Error HTTP: Unauthorized", ws.PingToWS());
        }

        [Fact]
        public void Registrarse_Rechazado()
        {
            APIResult r = ws.Registrarse("DE", "RH");

            Assert.Equal(HttpStatusCode.Unauthorized, r.Code);
            Assert.StartsWith("Error HTTP:", r.Content);
        }

        [Fact]
        public void GetLicenciaYGetLicencias_Rechazadas()
        {
            Licencia lic = ws.GetLicencia("DE", "RH");

            Assert.Null(lic);
            Assert.False(ws.IsValid(lic));
            Assert.Null(ws.GetLicencias());
        }
    }

    public class ClienteHTTPTests : IClassFixture<Servidor>
    {
        private readonly ClienteHTTP cliente;

        public ClienteHTTPTests(Servidor s)
        {
            cliente = new ClienteHTTP(s.Host);
        }

        [Fact]
        public void Ping_RechazoFirmadoOSinConexion()
        {
            ProxyResponse p = cliente.Ping();

            // The refusal comes back as code Unauthorized with a fixed message, hashed so that the
            // signature check passes.
            Assert.Equal(("Unauthorized", "Acceso no autorizado."), (p.code, p.data));
            Assert.True(cliente.ValidarProxyResponse(p));
            // A second free port has no listener, so this ping cannot connect.
            Assert.Equal("Coneccion no disponible", new ClienteHTTP("http://127.0.0.1:" + Servidor.PuertoLibre() + "/").Ping().data);
        }

        [Fact]
        public void ValidarLicenciaYGetTangoIniData_Rechazados()
        {
            ProxyResponse p = cliente.ValidarLicencia(new LicenciaDataCliente());

            Assert.Equal("Unauthorized", p.code);
            Assert.True(cliente.ValidarProxyResponse(p));
            Assert.Null(cliente.GetTangoIniData());
        }

        [Fact]
        public void SalirYSalirAsync_LlamanAlCallback()
        {
            cliente.Salir(new LicenciaDataCliente());
            var llamado = new ManualResetEventSlim();
            ProxyResponse respuesta = new ProxyResponse();

            cliente.SalirAsync(new LicenciaDataCliente(), p => { respuesta = p; llamado.Set(); });

            Assert.True(llamado.Wait(TimeSpan.FromSeconds(5)));
            // respuesta starts non-null, so this proves the callback ran and passed null.
            Assert.Null(respuesta);
        }
    }
}
