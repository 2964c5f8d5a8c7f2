/*
 * Takes host, key, program and module from the first four arguments and runs them through two
 * clients against the same host. WSClientApp pings, registers, fetches a licence and checks it.
 * ClienteHTTP then pings the proxy, validates a licence, reads ini data and exits both ways,
 * printing each result.
 */
using EvvaRex;
using System;
using System.Threading;

namespace Example
{
    /// <summary>
    /// Lo que hace un programa que llama a la libreria: argumentos host, llave, programa, modulo.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Fewer than four arguments makes this indexing throw before any call is made.
            string host = args[0], llave = args[1], programa = args[2], modulo = args[3];

            WSClientApp ws = new WSClientApp(new Uri(host), llave, Environment.MachineName);
            Console.WriteLine("PingToWS: " + ws.PingToWS());
            APIResult r = ws.Registrarse(programa, modulo);
            Console.WriteLine("Registrarse: " + r.Code + " " + r.Content);
            Licencia lic = ws.GetLicencia(programa, modulo);
            // GetLicencia can return null, which prints as null and makes IsValid false.
            Console.WriteLine("GetLicencia: " + (lic == null ? "null" : lic.CodigoLicencia) + ", IsValid: " + ws.IsValid(lic));
            Console.WriteLine("GetLicencias: " + (ws.GetLicencias() == null ? "null" : "lista"));

            ClienteHTTP cliente = new ClienteHTTP(host);
            Mostrar("Ping", cliente.Ping());
            Mostrar("ValidarLicencia", cliente.ValidarLicencia(new LicenciaDataCliente()));
            Mostrar("GetTangoIniData", cliente.GetTangoIniData());
            cliente.Salir(new LicenciaDataCliente());
            Console.WriteLine("Salir: hecho");
            ManualResetEvent fin = new ManualResetEvent(false);
            cliente.SalirAsync(new LicenciaDataCliente(), p => { Mostrar("SalirAsync", p); fin.Set(); });
            // Keeps Main running until the SalirAsync callback sets the event, giving up after ten
            // seconds.
            fin.WaitOne(10000);
        }

        static void Mostrar(string nombre, ProxyResponse p)
        {
            Console.WriteLine(nombre + ": " + (p == null ? "null" : p.code + " " + p.data));
        }
    }
}
