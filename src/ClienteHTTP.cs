/*
 * Wraps the web-service client WSClientHTTP so the program can request license validation, initial
 * data, a ping and an exit notice from the server at Host. Each call builds a fresh WSClientHTTP
 * from the current Host, so a change to Host takes effect on the next call. Every method logs the
 * exception message through Debug.WriteLog and rethrows it unchanged. Only Ping checks the
 * response's signature before returning it; the other responses are passed back as received.
 */
using CommonS360;
using System;


namespace EvvaRex
{
    public class ClienteHTTP
    {
        private string host;

        public string Host
        {
            get => host; set => host = value;
        }

        public ClienteHTTP()
        {

        }

        public ClienteHTTP(string pHost)
        {
            host = pHost;
        }

        /// <summary>
        /// A null Host gives the client a null Uri; a non-null string that is not a valid absolute
        /// URI makes the Uri constructor throw, which the calling method logs and rethrows.
        /// </summary>
        private WSClientHTTP NuevoWSClient()
        {
            return new WSClientHTTP(host == null ? null : new Uri(host));
        }

        /// <summary>
        /// Does not contact the server: it returns an empty Licencia with every field at its
        /// default.
        /// </summary>
        public static Licencia GetLicencia()
        {
            try
            {
                return new Licencia();
            }
            catch (Exception e)
            {
                Debug.WriteLog(e.Message, null, 2, Constants.AppName);
                throw;
            }
        }

        public ProxyResponse GetTangoIniData()
        {
            try
            {
                WSClientHTTP wsclient = NuevoWSClient();
                return wsclient.GetTangoIniData();
            }
            catch (Exception e)
            {
                Debug.WriteLog(e.Message, null, 2, Constants.AppName);
                throw;
            }
        }

        public ProxyResponse ValidarLicencia(LicenciaDataCliente lic)
        {
            try
            {
                WSClientHTTP wsclient = NuevoWSClient();
                return wsclient.ValidarLicencia(lic);
            }
            catch (Exception e)
            {
                Debug.WriteLog(e.Message, null, 2, Constants.AppName);
                throw;
            }
        }

        public ProxyResponse Ping()
        {
            try
            {
                WSClientHTTP wsclient = NuevoWSClient();
                ProxyResponse p = wsclient.Ping();

                // A response whose hash does not match is rejected with an exception, which the
                // catch below also logs before rethrowing.
                if (ValidarProxyResponse(p))
                {
                    return p;
                }
                else
                {
                    throw new Exception("Error de validación en ProxyResponse");
                }
            }
            catch (Exception e)
            {
                Debug.WriteLog(e.Message, null, 2, Constants.AppName);
                throw;
            }
        }

        public void Salir(LicenciaDataCliente lic)
        {
            try
            {
                WSClientHTTP wsclient = NuevoWSClient();
                wsclient.Salir(lic);
            }
            catch (Exception e)
            {
                Debug.WriteLog(e.Message, null, 2, Constants.AppName);
                throw;
            }
        }

        /// <summary>
        /// No ProxyResponse is returned here; callback is handed to WSClientHTTP.SalirAsync
        /// unchanged.
        /// </summary>
        public void SalirAsync(LicenciaDataCliente lic, Action<ProxyResponse> callback)
        {
            try
            {
                WSClientHTTP wsclient = NuevoWSClient();
                wsclient.SalirAsync(lic, callback);
            }
            catch (Exception e)
            {
                Debug.WriteLog(e.Message, null, 2, Constants.AppName);
                throw;
            }
        }

        public bool ValidarProxyResponse(ProxyResponse pr)
        {
            try
            {
                // Recomputes the signature from the response through HelperHash and compares it
                // with its hash field; a null response throws, and that exception is logged and
                // rethrown.
                return pr.hash == HelperHash.GetSignatureProxyResponse(pr);
            }
            catch (Exception e)
            {
                Debug.WriteLog(e.Message, null, 2, Constants.AppName);
                throw;
            }
        }
        
    }
}
