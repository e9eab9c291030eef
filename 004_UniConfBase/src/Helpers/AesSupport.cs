/*
 * Derives an AES key and IV from a password by hashing it and splitting the digest. It also hands
 * out key information through a callback that a subscriber can replace. An instance either holds a
 * derived key with result 0, or, from the default constructor, no key with result -1.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;

namespace DE.Velmerix.UniConf.Base.Helpers
{
    internal class AesSupport
    {
        private readonly byte[] aesKey;
        private readonly byte[] aesIv;
        /// <summary>
        /// holds the final result code, -1 means, we fail, could read GetKeyInfo callback could fail, too
        /// and return -1
        /// </summary>
        private readonly int result;

        internal AesSupport()
        {
            // default
            result = -1;
        }

        internal AesSupport(eProtectionStrength strength, string pw)
        {
            // No salt is used here, so the same strength and password give the same key and IV.
            DoHash(strength, pw, null, out aesKey, out aesIv);
            result = 0;
        }

        internal delegate Tuple<int, byte[], byte[]> GetKeyInfoDelegate(string serNo);

        internal event GetKeyInfoDelegate GetKeyInfo;

        internal Tuple<int, byte[], byte[]> GetKeyInfoCallback(string serNo)
        {
            if (GetKeyInfo != null)
            {
                // With several handlers attached, the multicast delegate returns the last
                // handler's tuple.
                return GetKeyInfo(serNo);
            }
            return new Tuple<int, byte[], byte[]>(result, aesKey, aesIv);
        }

        internal static void DoHash(eProtectionStrength strength, string pw, byte[] salt, out byte[] key, out byte[] iv)
        {
            // we hash for key and iv together, and split afterwards
            HashAlgorithm hashGen = strength <= eProtectionStrength.Medium ? (HashAlgorithm)new SHA256Managed() : new SHA384Managed();
            using (hashGen)
            {
                byte[] pwData = Encoding.UTF8.GetBytes(pw ?? string.Empty);
                int keyLen;

                // Salt bytes come first, then the UTF-8 password bytes; a null or empty salt
                // hashes the password alone.
                if (salt != null && salt.Length > 0)
                {
                    int len1 = salt.Length;
                    int len2 = pwData.Length;
                    byte[] btDataHash = new byte[len1 + len2];

                    Array.Copy(salt, 0, btDataHash, 0, len1);
                    Array.Copy(pwData, 0, btDataHash, len1, len2);
                    pwData = btDataHash;
                }

                // The key is 16 bytes up to Medium, 24 above Medium and below High, and 32 from
                // High up. The IV is the 16 bytes right after the key, so 16+16 fits SHA-256's 32
                // bytes, and 24+16 or 32+16 fit SHA-384's 48 bytes.
                keyLen = strength <= eProtectionStrength.Medium ? 16 : strength >= eProtectionStrength.High ? 32 : 24;
                byte[] aesHash = hashGen.ComputeHash(pwData);
                key = new byte[keyLen];

                Array.Copy(aesHash, 0, key, 0, keyLen);
                iv = new byte[16];
                Array.Copy(aesHash, keyLen, iv, 0, 16);
            }
        }
    }
}
