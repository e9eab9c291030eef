using System;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage
{
    using AesCallbackDef = DE.Velmerix.Library.Ucfs.AesCallbackDef;

    /// <summary>
    /// Helper functions to format and initialize memory cards using UCFS.
    /// </summary>
    public static class MemoryCard
    {
        // members

        private static byte[] aesKey;
        private static byte[] aesIv;
        private static AskEncrypt askCallback;


        // delegates

        /// <summary>
        /// Asks for the encryption data belonging to a serial number.
        /// </summary>
        public delegate Tuple<int, byte[], byte[]> AskEncrypt(string serNo);


        // methods

        /// <summary>
        /// Formats a memory card without encryption.
        /// </summary>
        public static int FormatCard(string uri, long size, int status_ok, int status_err, int status_drvnr)
        {
            // An empty serial number and a null key select the unencrypted path.
            return FormatCard(uri, size, string.Empty, null, null, status_ok, status_err, status_drvnr);
        }

        /// <summary>
        /// Formats a memory card, encrypted if a valid key and init vector are given.
        /// </summary>
        /// <param name="size">Size in megabytes.</param>
        public static int FormatCard(string uri, long size, string serNum, byte[] k, byte[] v, int status_ok, int status_err, int status_drvnr)
        {
            // Encryption needs a key of at least 16 bytes and an init vector of exactly 16.
            // Anything else formats the card unencrypted without reporting an error.
            bool encrypt = (k != null) && (k.Length >= 16) && (v != null) && (v.Length == 16);
            AesCallbackDef callback = null;
            if (encrypt)
            {
                // Kept in static fields because GetStoredKey, handed to the storage, reads them
                // from there. Calls must therefore not overlap.
                aesKey = k;
                aesIv = v;
                callback = new AesCallbackDef(GetStoredKey);
            }

            int result;
            using (UcfsStorage storage = new UcfsStorage(encrypt, callback))
            {
                if (storage.CanHandle(uri) && storage.CanPrepare)
                {
                    try
                    {
                        // Size is converted from megabytes to bytes, e.g. 8 gives 8 * 1024 * 1024
                        // = 8388608.
                        storage.Prepare(size * 1024L * 1024L, serNum);
                        result = status_ok;
                    }
                    catch (Exception ex)
                    {
                        result = status_err;
                        LLog.Error("Error during card format.", ex);
                    }
                }
                else
                {
                    // Also returned when the URI is accepted but the storage cannot be prepared.
                    result = status_drvnr;
                    LLog.Error("Error during card format (wrong URI).");
                }
            }

            // Cleared only after the using block, so the key stays available while the storage is
            // in use.
            aesKey = null;
            aesIv = null;
            return result;
        }

        /// <summary>
        /// Clears the recorder data on a memory card.
        /// </summary>
        public static bool InitCard(string uri)
        {
            return InitCard(uri, null);
        }

        /// <summary>
        /// Clears the recorder data on a memory card, asking for encryption data if needed.
        /// </summary>
        public static bool InitCard(string uri, AskEncrypt cb)
        {
            AesCallbackDef callback = null;
            if (cb != null)
            {
                askCallback = cb;
                callback = new AesCallbackDef(AskForKey);
            }

            bool result;
            // The encryption flag is off; key data is obtained only through the callback, and only
            // when cb was given.
            using (UcfsStorage storage = new UcfsStorage(false, callback))
            {
                if (storage.CanHandle(uri) && storage.CanClear)
                {
                    try
                    {
                        storage.Clear();
                        result = true;
                    }
                    catch (Exception ex)
                    {
                        result = false;
                        LLog.Error("Error during card init.", ex);
                    }
                }
                else
                {
                    result = false;
                    LLog.Error("Error during card init (wrong URI).");
                }
            }

            // Dropped after use so the static field does not keep the caller's delegate.
            askCallback = null;
            return result;
        }

        private static Tuple<int, byte[], byte[]> GetStoredKey(string serNo)
        {
            // The leading value is always 0 and serNo is ignored.
            return new Tuple<int, byte[], byte[]>(0, aesKey, aesIv);
        }

        private static Tuple<int, byte[], byte[]> AskForKey(string serNo)
        {
            return askCallback(serNo);
        }
    }
}
