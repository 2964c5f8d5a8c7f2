/*
 * Checks, with no server, that GetFromJSON maps server JSON onto one Licencia and yields null for
 * plain text. It checks that IsValid depends on Hasta against the current time, and that
 * ValidarProxyResponse accepts only a hash matching code and data. It also checks that GenerateUID
 * is stable per program and survives a BASE36 round trip.
 */
using System;
using EvvaRex;
using Xunit;

namespace Security.Tests
{
    public class LicenciaTests
    {
        [Fact]
        public void GetFromJSON_LeeLaLicenciaDelServidor()
        {
            string json = """{\"llave\":\"AB-12\",\"codigolicencia\":\"7KQ\",\"unqID\":\"F00\",\"programa\":\"DE\",\"modulo\":\"RH\",\"desde\":\"2026-01-01\",\"hasta\":\"2027-01-01\",\"puestos\":3,\"Version\":2,\"AppVersion\":1.5}""";

            var lista = new Licencia().GetFromJSON(json);

            var l = Assert.Single(lista);
            // Modulos is expected to carry the modulo value too.
            Assert.Equal(("AB-12", "7KQ", "F00", "DE", "RH", "RH"), (l.NroLlave, l.CodigoLicencia, l.UnqId, l.CodPrograma, l.CodModulo, l.Modulos));
            Assert.Equal((new DateTime(2026, 1, 1), new DateTime(2027, 1, 1), 3, 2, 1.5f), (l.Desde, l.Hasta, l.Puestos, l.Version, l.AppVersion));
            Assert.Null(new Licencia().GetFromJSON("Acceso no autorizado"));
        }

        [Fact]
        public void IsValid_SoloConHastaFuturo()
        {
            var ws = new WSClientApp(new Uri("http://127.0.0.1:1/"), "AB-12", "id");

            Assert.False(ws.IsValid(null));
            Assert.False(ws.IsValid(new Licencia { Hasta = DateTime.Now.AddDays(-1) }));
            Assert.True(ws.IsValid(new Licencia { Hasta = DateTime.Now.AddDays(1) }));
        }

        [Fact]
        public void ValidarProxyResponse_CompruebaLaFirma()
        {
            var cliente = new ClienteHTTP();
            var p = new ProxyResponse { code = "OK", data = "licencia" };
            p.hash = HelperHash.GetSignatureProxyResponse(p);

            Assert.True(cliente.ValidarProxyResponse(p));
            p.data = "otra licencia";
            Assert.False(cliente.ValidarProxyResponse(p));
            // A null response is expected to throw, not to return false.
            Assert.Throws<NullReferenceException>(() => cliente.ValidarProxyResponse(null));
        }

        [Fact]
        public void GenerateUID_EsEstableYSeLeeEnBASE36()
        {
            string uid = HardwareInfo.GenerateUID("DE");

            Assert.Equal(uid, HardwareInfo.GenerateUID("DE"));
            Assert.NotEqual(uid, HardwareInfo.GenerateUID("RH"));
            // Decode yields a long, and the round trip holds because GenerateUID clears the top
            // bit.
            Assert.Equal(uid, BASE36.Encode((ulong)BASE36.Decode(uid)));
            // Digits run 0-9 then A-Z, so 1Z is 1*36+35 = 71, while the lowercase form returns -1.
            Assert.Equal(71, BASE36.Decode("1Z"));
            Assert.Equal(-1, BASE36.Decode("1z"));
        }
    }
}
