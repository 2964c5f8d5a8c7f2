/*
 * Enumerates hash algorithm choices, each pinned to an explicit integer code.
 */
using System.Security.Cryptography;

namespace EvvaRex
{
    public enum HashAlgorithmTypes
    {
        MD5 = 100,
        SHA1 = 200,
        SHA128 = 300
    }
}
