using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace EvvaRex
{
    internal class UnqId
    {
        /// <summary>
        /// Id de esta maquina: el mismo en cada llamada y cada ejecucion, en hexadecimal.
        /// </summary>
        public static string GetUnqId()
        {
            string equipo = Environment.MachineName + ";" + Environment.ProcessorCount + ";" + RuntimeInformation.OSArchitecture;
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(equipo)));
        }
    }
}
