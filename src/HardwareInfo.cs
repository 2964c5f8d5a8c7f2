using System;
using System.Security.Cryptography;
using System.Text;

namespace EvvaRex
{
    internal class HardwareInfo
    {
        /// <summary>
        /// Codigo de licencia de esta maquina para un programa, en BASE36. El valor se deja por
        /// debajo de long.MaxValue para que BASE36.Decode lo lea.
        /// </summary>
        public static string GenerateUID(string program)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(UnqId.GetUnqId() + ";" + program));
            return BASE36.Encode(BitConverter.ToUInt64(hash, 0) & long.MaxValue);
        }
    }
}
