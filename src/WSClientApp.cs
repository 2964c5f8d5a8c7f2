/*
 * Wraps a RestSharp client that posts JSON to license endpoints under "/apilicencia" on the given
 * host, to register this machine, ping the service and read license records. The constructor
 * creates one RestRequest that every call reuses, and each method overwrites its Resource, Method
 * and body before executing it, so calls on one instance share that state and should not run at
 * the same time. Request bodies combine the stored key, with "/" turned into "-", and the
 * identifiers from HardwareInfo and UnqId. Exceptions are logged through Debug.WriteLog and
 * rethrown, while HTTP failures come back as result strings or null.
 */
using CommonS360;
using Jose;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EvvaRex
{
    public class WSClientApp
    {
        public RestClient client;
        /// <summary>
        /// Shared by all calls. PingToWS sets only its Resource, so it sends with the method and
        /// body left by the constructor or by the previous call.
        /// </summary>
        RestRequest request;
        /// <summary>
        /// Key given to the constructor. It is sent in request bodies and compared with NroLlave on
        /// returned licenses.
        /// </summary>
        string llave;
        string urlBase = "/apilicencia";
        Licencia licencia = new Licencia();
        /// <summary>
        /// Uses the host as BaseUrl, and each method's Resource path is added after it. The request
        /// starts as a POST.
        /// </summary>
        public WSClientApp(Uri host, string llave, string id)
        {
            try
            {
                this.llave = llave;
                client = new RestClient();
                client.BaseUrl = host;
                request = new RestRequest(Method.POST);

            }
            catch (Exception ex) {
                // Logs the message, then rethrows so the caller still sees the original exception.
                Debug.WriteLog(ex.Message, null, 2, Constants.AppName);
                throw;
            }
        }


        /// <summary>
        /// Posts the registration body to registrar.php. Code always carries the HTTP status.
        /// Content is "OK" on 200. On 201 it is "Error: " plus the server body, so Created counts
        /// as a refusal. Any other status gives "Error HTTP: " plus the status name, the base URL
        /// and the resource, e.g. "Error HTTP: NotFound" followed by the host and
        /// "/apilicencia/registrar.php".
        /// </summary>
        public APIResult Registrarse(string program = "DE", string module = "")
        {
            try
            {
                APIResult resultado = new APIResult();
                dynamic jsonToSend = new JObject();
                // "AB/12" is sent as "AB-12". GetLicencia makes the same change before matching
                // NroLlave.
                jsonToSend.llave = this.llave.Replace("/", "-");
                jsonToSend.codigolicencia = HardwareInfo.GenerateUID(program);
                jsonToSend.unqID = UnqId.GetUnqId();
                jsonToSend.programa = program;
                jsonToSend.modulo = module;
                request.Resource = urlBase + "/registrar.php";
                request.Method = Method.POST;
                request.AddHeader("Content-Type", "application/json");
                // Removes the body left by an earlier call, so only the body added next is sent.
                request.Parameters.Clear();
                request.AddParameter("application/json; charset=utf-8", jsonToSend.ToString(), ParameterType.RequestBody);
                request.RequestFormat = DataFormat.Json;

                IRestResponse response = client.Execute(request);
                resultado.Code = response.StatusCode;
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // This is the status name "OK", not the response body.
                    resultado.Content = response.StatusCode.ToString();                    
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Created)
                {
                    resultado.Content = "Error: " + response.Content;
                }
                else
                {
                    resultado.Content = "Error HTTP: " + response.StatusCode.ToString() + client.BaseUrl?.ToString() + request.Resource;
                }
                return resultado;
            }
            catch (Exception ex)
            {
                Debug.WriteLog(ex.Message, null, 2, Constants.AppName);
                throw;
            }
        }

        /// <summary>
        /// Returns "OK" on HTTP 200. Any other status returns the same "Error HTTP: " string format
        /// that Registrarse uses.
        /// </summary>
        public string PingToWS()
        {
            try
            {
                string result = "ERROR";
                request.Resource = urlBase + "/ping.php";
                IRestResponse response = client.Execute(request);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result = response.StatusCode.ToString();                    
                }
                else
                {
                    result = "Error HTTP: " + response.StatusCode.ToString() + client.BaseUrl?.ToString() + request.Resource;
                }
                return result;
            }
            catch (Exception ex)
            {
                Debug.WriteLog(ex.Message, null, 2, Constants.AppName);
                throw;
            }
        }

        /// <summary>
        /// Builds an HS256 JWT whose payload holds the key under "token" and the id under "id". It
        /// is signed with the ASCII bytes of the UnqId value, so only a party that has the same
        /// value can verify it.
        /// </summary>
        protected string getToken(string llave, string id)
        {
            try
            {
                var payload = new Dictionary<string, object>()
                {
                        { "token", llave },
                        { "id", id }
                };

                var secretKey = Encoding.ASCII.GetBytes(UnqId.GetUnqId());

                string token = JWT.Encode(payload, secretKey, JwsAlgorithm.HS256);

                return token;

            }
            catch (Exception ex)
            {
                Debug.WriteLog(ex.Message, null, 2, Constants.AppName);
                throw;
            }
        }

        /// <summary>
        /// Returns false for null, and for a license whose Hasta is at or before the current local
        /// time. A Hasta exactly equal to now counts as expired.
        /// </summary>
        public bool IsValid(Licencia lic = null)
        {
            if (lic == null) return false;

            if (lic.Hasta <= DateTime.Now)
            {
                return false;
            }

            return true;
        }

        public Licencia GetLicencia(string program = "", string module = "")
        {
            // mn and cmd name the current step, so the log entry in the catch shows where the
            // failure happened.
            string mn = "GetLicencia";
            string cmd = "inicio";
            try
            {

                cmd = "new Licencia()";
                Licencia l = new Licencia();
                dynamic jsonToSend = new JObject();
                jsonToSend.llave = this.llave.Replace("/", "-");
                jsonToSend.codigolicencia = HardwareInfo.GenerateUID(program);
                jsonToSend.unqID = UnqId.GetUnqId();
                jsonToSend.programa = program;
                jsonToSend.modulo = module;
                cmd = "AddParameter()";
                {
                    request.AddHeader("Content-Type", "application/json");
                    request.Parameters.Clear();
                    request.AddParameter("application/json; charset=utf-8", jsonToSend.ToString(), ParameterType.RequestBody);
                    request.RequestFormat = DataFormat.Json;
                }
                cmd = "urlBase/apilicencia/jsonToSend.codigolicencia";
                request.Resource = urlBase + "/validar.php";
                request.Method = Method.POST;
                cmd = "client.Execute(request)";
                IRestResponse response = client.Execute(request);
                string content = response.Content;
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A body that cannot be parsed gives null instead of an exception.
                    cmd = "List<Licencia> y = l.GetFromJSON(content)";
                    List<Licencia> y = null;
                    
                    try
                    {
                        y = l.GetFromJSON(content);
                    }catch(Exception)
                    {
                        return null;
                    }
                    if (y == null) return null;
                    string cLlaveFind = llave.Replace("/", "-");
                    // Returns null unless some record's NroLlave equals the dashed key. When one
                    // matches, the first record in the list is returned, which need not be the
                    // matching one.
                    if (y.Where(x => x.NroLlave == cLlaveFind).Count() == 0) return null;
                    cmd = "Licencia lic = y[0]";
                    Licencia lic = y[0];
                    return lic;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.PaymentRequired)
                {
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    return null;
                }
                else {
                    return null;
                }
                return null;
            }
            catch (Exception ex)
            {
                // Writes, for example, "GetLicencia:client.Execute(request) - " followed by the
                // exception message.
                Debug.WriteLog(mn + ":" + cmd + " - " + ex.Message, null, 2, Constants.AppName);
                throw;
            }
        }
        /// <summary>
        /// Posts a body that holds only the raw key, without the "/" replacement. On 200 it returns
        /// the whole parsed list if any NroLlave equals the key with every "X" removed, e.g. "X12X"
        /// becomes "12"; otherwise it returns null. Parse errors are not caught here, unlike in
        /// GetLicencia, so they are logged and rethrown by the outer catch.
        /// </summary>
        public List<Licencia> GetLicencias()
        {
            string mn = "GetLicencias";
            string cmd = "inicio";
            try
            {

                cmd = "new Licencia()";
                Licencia l = new Licencia();
                dynamic jsonToSend = new JObject();
                jsonToSend.llave = this.llave;
                cmd = "AddParameter()";
                // Clears the previous call's parameters before the new body is added.
                request.Parameters.Clear();
                request.AddParameter("application/json; charset=utf-8", jsonToSend.ToString(), ParameterType.RequestBody);
                request.RequestFormat = DataFormat.Json;
                cmd = "urlBase/licencia/jsonToSend.codigolicencia";
                request.Resource = urlBase + "/licencia/" + jsonToSend.codigolicencia;
                request.Method = Method.POST;
                cmd = "client.Execute(request)";
                IRestResponse response = client.Execute(request);
                string content = response.Content;
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    cmd = "List<Licencia> y = l.GetFromJSON(content)";
                    List<Licencia> y = l.GetFromJSON(content);
                    string cLlaveFind = llave.Replace("X", "");
                    if (y.Where(x => x.NroLlave == cLlaveFind).Count() == 0)
                        return null;
                    return y;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.PaymentRequired)
                {
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    return null;
                }
                else
                {
                }
                return null;
            }
            catch (Exception ex)
            {
                Debug.WriteLog(mn + ":" + cmd + " - " + ex.Message, null, 2, Constants.AppName);
                throw;
            }
        }


    }
}
