// Stands in for the maker's seed-key library SKB (SKB.Lib.SKBmod), which is not available here:
// encrypts a seed-key module for one configuration, bound to its GUID. The stand-in's own format
// (AES-128-CBC with the GUID as key) round-trips inside this code only: a real logger cannot load it.
using System;
using System.Security.Cryptography;

namespace SKB.Lib
{
    /// <summary>Encryption of seed-key modules.</summary>
    public static class SKBmod
    {
        /// <summary>No error.</summary>
        private const int Ok = 0;

        /// <summary>No module bytes given.</summary>
        private const int ErrorNoCode = 1;

        /// <summary>The GUID is not 16 bytes long.</summary>
        private const int ErrorGuid = 2;

        private static readonly byte[] Magic = { (byte)'S', (byte)'K', (byte)'B' };

        /// <summary>
        /// Encrypts a module with the GUID as key into result: "SKB", the mode byte, the 16 byte IV, the cipher text.
        /// Without a GUID the module is bound to no configuration and result is a copy of it.
        /// </summary>
        /// <returns>0 when done, else an error number.</returns>
        public static int EncryptSKB(byte[] code, byte[] guid, int mode, ref byte[] result)
        {
            if (code == null || code.Length == 0)
            {
                return ErrorNoCode;
            }

            if (guid == null)
            {
                result = (byte[])code.Clone();
                return Ok;
            }

            if (guid.Length != 16)
            {
                return ErrorGuid;
            }

            using (var aes = Aes.Create())
            {
                aes.Key = guid;
                // the IV follows from the module, so the same module and GUID give the same bytes
                var iv = new byte[16];
                Array.Copy(SHA256.HashData(code), iv, iv.Length);
                var cipher = aes.EncryptCbc(code, iv, PaddingMode.PKCS7);

                var output = new byte[Magic.Length + 1 + iv.Length + cipher.Length];
                Array.Copy(Magic, output, Magic.Length);
                output[Magic.Length] = (byte)mode;
                Array.Copy(iv, 0, output, Magic.Length + 1, iv.Length);
                Array.Copy(cipher, 0, output, Magic.Length + 1 + iv.Length, cipher.Length);
                result = output;
            }

            return Ok;
        }
    }
}
