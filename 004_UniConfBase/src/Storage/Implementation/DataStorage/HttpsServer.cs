/*
 * Accepts only absolute https URIs and reuses the base parsing of user name, password, port and
 * address before it checks the scheme.
 */
using System;
using System.IO;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage
{
    public class HttpsServer : AbstractStorageServer
    {
        public override eCredTypes CredType { get; set; } = eCredTypes.USERPASS;

        public HttpsServer()
            : base()
        {
        }


        public override bool CanHandle(String filePath)
        {
            var result = base.CanHandle(filePath);

            // !result is tested first because Location is set only on success; clearing it drops a
            // URI left by an earlier call.
            if (!result || Location.Scheme != Uri.UriSchemeHttps)
            {
                Location = null;
                result = false;
            }

            return result;
        }


        public override Stream Open(Uri location, FileAccess access)
        {
            return null;
        }
    }
}
