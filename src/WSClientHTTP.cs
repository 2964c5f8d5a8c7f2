/*
 * A RestSharp wrapper that calls a license service over HTTP and turns its JSON replies into
 * ProxyResponse objects. Each instance builds one RestClient and one RestRequest in its
 * constructor, with identifying headers. Every call then reuses that same request, rewriting its
 * Resource and sometimes its body, method or timeout, so settings from one call carry into later
 * calls on the instance. An OK status is deserialized from the response body. Other statuses give
 * null, or, in Ping and ValidarLicencia, a locally built ProxyResponse with a Spanish message and
 * a hash from HelperHash. GetLicencias answers a 402 by registering a token through setUNQID and
 * retrying once.
 */
using Jose;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace EvvaRex
{
    class WSClientHTTP
    {
        RestClient client;
        /// <summary>
        /// Shared by all calls on this instance. Each method sets Resource before executing, but
        /// Method and Timeout stay as the last call left them.
        /// </summary>
        RestRequest request;
        /// <summary>
        /// Opens log.txt in the application base directory in append mode on every call, and writes
        /// one line prefixed with the local time.
        /// </summary>
        public static void WriteLog(string s)
        {
            System.IO.StreamWriter sw = null;
            sw = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "\\log.txt", true);
            sw.WriteLine(DateTime.Now.ToString() + ": " + s);
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// Builds an HS256 JWT whose only claim, iss, is a UnqId.GetUnqId() value. It is signed
        /// with the ASCII bytes of a second GetUnqId() result.
        /// </summary>
        protected string getToken(string llave)
        {
            Dictionary<string, object> claims = new Dictionary<string, object>()  
            {   
                { "iss", UnqId.GetUnqId() }
            };
            string key = UnqId.GetUnqId();

            byte[] keyInBytes = Encoding.ASCII.GetBytes(key);
            string token = Jose.JWT.Encode(claims, keyInBytes, JwsAlgorithm.HS256);
            return token;
        }
        /// <summary>
        /// Maps a status to a Spanish user message. Unlisted codes fall to the default, which
        /// embeds the enum name; for example, Conflict gives "Ha ocurrido un error(Conflict). ".
        /// </summary>
        protected string HttpStatusCode2Mensaje(HttpStatusCode codeResult)
        {
            string msg = "";
            switch (codeResult)
            {
                // Zero matches no named status and is reported as no connection.
                case 0:
                    msg = "Coneccion no disponible";
                    break;
                case HttpStatusCode.OK:
                    msg = "OK";
                    break;
                case HttpStatusCode.BadRequest:
                    msg = "Error desconocido";
                    break;
                case HttpStatusCode.Unauthorized:
                    msg = "Acceso no autorizado.";
                    break;
                case HttpStatusCode.PaymentRequired:
                    msg = "Se requiere una validacion.";
                    break;
                case HttpStatusCode.Forbidden:
                    msg = "Acceso no permitido.";
                    break;
                case HttpStatusCode.NotFound:
                    msg = "Recurso no encontrado.";
                    break;
                case HttpStatusCode.MethodNotAllowed:
                    msg = "Metodo no disponible.";
                    break;
                case HttpStatusCode.RequestTimeout:
                    msg = "Se ha superado el tiempo de espera";
                    break;
                case HttpStatusCode.Gone:
                    msg = "El recurso solicitado ya no se encuentra disponible";
                    break;
                case HttpStatusCode.InternalServerError:
                    msg = "Ocurrido un error en el servidor";
                    break;
                case HttpStatusCode.NotImplemented:
                    msg = "Metodo no implementado";
                    break;
                case HttpStatusCode.ServiceUnavailable:
                    msg = "Servicio no disponible";
                    break;
                case HttpStatusCode.GatewayTimeout:
                    msg = "Se ha superado el tiempo de espera del Servidor Proxy";
                    break;
                case HttpStatusCode.HttpVersionNotSupported:
                    msg = "Version de protocolo HTTP no soportada";
                    break;
                default:
                    msg = "Ha ocurrido un error(" + codeResult.ToString() + "). ";
                    break;
            }
            return msg;
        }

        /// <summary>
        /// Targets the fixed default host. It sends the signed token, the given key and the id as
        /// headers on every later call.
        /// </summary>
        public WSClientHTTP(string llave)
        {
            client = new RestClient();
            client.BaseUrl = new Uri("https://www.licenses.example");
            request = new RestRequest(Method.POST);
            request.AddHeader("x-token", getToken(llave));
            request.AddHeader("x-llave", llave);
            request.AddHeader("x-id", UnqId.GetUnqId());
        }
        /// <summary>
        /// Same as the key-only constructor but with a caller-chosen host. new Uri throws if the
        /// string is not a valid absolute URI.
        /// </summary>
        public WSClientHTTP(string llave,string host)
        {
            client = new RestClient();
            client.BaseUrl = new Uri(host);
            request = new RestRequest(Method.POST);
            request.AddHeader("x-token", getToken(llave));
            request.AddHeader("x-llave", llave);
            request.AddHeader("x-id", UnqId.GetUnqId());
        }
        /// <summary>
        /// A null host falls back to the default URL. Only the x-id header is added here, so calls
        /// from this instance carry no x-token or x-llave.
        /// </summary>
        public WSClientHTTP(Uri host = null)
        {
            client = new RestClient();
            client.BaseUrl = host ?? new Uri("https://www.licenses.example");
            request = new RestRequest(Method.POST);
            request.AddHeader("x-id", UnqId.GetUnqId());
        }
        /// <summary>
        /// Sends the id and token in the path of a GET. This switches the shared request to GET, so
        /// any caller that continues must set POST again, as GetLicencias does.
        /// </summary>
        private HttpStatusCode setUNQID(string token)
        {
            request.Resource = "/EvvaRex/public/licencias/unqid/" + UnqId.GetUnqId()+"/"+token;
            request.Method= Method.GET;
            IRestResponse response = client.Execute(request);
            return response.StatusCode;
        }



        /// <summary>
        /// Returns the deserialized body on OK and null on any other status, including 0.
        /// </summary>
        public ProxyResponse GetTangoIniData()
        {
            request.Resource = "/getinidata";

            IRestResponse response = client.Execute(request);
            var content = response.Content;

            if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                return JsonConvert.DeserializeObject<ProxyResponse>(content);
            } else {
                return null;
            }
                
        }

        /// <summary>
        /// The callback runs when RestSharp completes the request, not before this method returns.
        /// It receives null for any non-OK status.
        /// </summary>
        public void SalirAsync(LicenciaDataCliente lic,Action<ProxyResponse> callback)
        {
            request.Resource = "/puesto/delete";
            request.AddJsonBody(lic);
            client.ExecuteAsync(request, response => {
                var content = response.Content;
                if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                    callback(JsonConvert.DeserializeObject<ProxyResponse>(content));
                    return;
                }
                callback(null);
            });

        }
        /// <summary>
        /// Synchronous form of SalirAsync, with the same resource, body and null-on-failure rule.
        /// </summary>
        public ProxyResponse Salir(LicenciaDataCliente lic)
        {
            request.Resource = "/puesto/delete";
            request.AddJsonBody(lic);

            IRestResponse response = client.Execute(request);
            var content = response.Content;
            if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                return JsonConvert.DeserializeObject<ProxyResponse>(content);
            } else {
                return null;
            }
        }
        public ProxyResponse Ping()
        {
            request.Resource = "/getping";
            // The 2000 ms timeout stays on the shared request for every later call on this
            // instance.
            request.Timeout = 2000;
            IRestResponse response = client.Execute(request);
            var content = response.Content;
            // On failure, code holds the enum name, for example "NotFound", and data holds the
            // mapped message. The hash is computed last, once both fields are set.
            if (response.StatusCode != System.Net.HttpStatusCode.OK) {
                ProxyResponse p = new ProxyResponse();
                p.code = response.StatusCode.ToString();
                p.data = HttpStatusCode2Mensaje(response.StatusCode);
                p.hash = HelperHash.GetSignatureProxyResponse(p);
                return p;
            }

            return JsonConvert.DeserializeObject<ProxyResponse>(content);
        }
        /// <summary>
        /// Follows Ping's pattern, so callers get a ProxyResponse for both success and failure
        /// rather than null.
        /// </summary>
        public ProxyResponse ValidarLicencia(LicenciaDataCliente data)
        {
            request.Resource = "/getlicencia";
            request.AddJsonBody(data);

            IRestResponse response = client.Execute(request);
            var content = response.Content;
            if (response.StatusCode != System.Net.HttpStatusCode.OK) {
                ProxyResponse p = new ProxyResponse();
                p.code = response.StatusCode.ToString();
                p.data = HttpStatusCode2Mensaje(response.StatusCode);
                p.hash = HelperHash.GetSignatureProxyResponse(p);
                return p;
            }
            return JsonConvert.DeserializeObject<ProxyResponse>(content);
        }

        /// <summary>
        /// Tries a POST first. On 402 it registers a server-supplied token and repeats the POST
        /// once. Every other failing path returns null.
        /// </summary>
        public ProxyResponse GetLicencias()
        {
            request.Resource = "/EvvaRex/public/licencias";
            IRestResponse response = client.Execute(request);
            var content = response.Content;
            if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                return JsonConvert.DeserializeObject<ProxyResponse>(content);
            } else {
                if (response.StatusCode == System.Net.HttpStatusCode.PaymentRequired) {

                    var anonymousTypeObject = new { hash = "", code = "", token = "" };                    
                    // Backslashes are removed before parsing, so escaped quotes in the body become
                    // plain quotes. The body is read as an object with hash, code and token.
                    var objdata = JsonConvert.DeserializeAnonymousType(response.Content.Replace("\\", ""), anonymousTypeObject);
                    // Only a successful registration leads to the retry. Method is reset to POST
                    // because setUNQID left the shared request on GET.
                    if (setUNQID(objdata.token) == System.Net.HttpStatusCode.OK) {
                        request.Method = Method.POST;
                        request.Resource = "/EvvaRex/public/licencias";
                        response = client.Execute(request);
                        var content2 = response.Content;
                        // A retry that is not OK falls through to the final return null.
                        if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                            return JsonConvert.DeserializeObject<ProxyResponse>(content2);
                        }
                    } else {
                        return null;
                    }
                }
                return null;
            }
        }



    }
}
