using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Text;

namespace EvvaRex
{
    internal class HelperHash
    {
        private const HashAlgorithmTypes algoritmo = HashAlgorithmTypes.SHA1;

        /// <summary>
        /// Firma de una respuesta del proxy: el hash de code y data (hash no entra).
        /// </summary>
        public static string GetSignatureProxyResponse(ProxyResponse pr)
        {
            string contenido = JsonConvert.SerializeObject(new { pr.code, pr.data });
            using (HashAlgorithm h = (HashAlgorithm)CryptoConfig.CreateFromName(algoritmo.ToString()))
            {
                return Convert.ToHexString(h.ComputeHash(Encoding.UTF8.GetBytes(contenido)));
            }
        }
    }
}
