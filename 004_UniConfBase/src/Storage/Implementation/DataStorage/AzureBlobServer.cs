/*
 * Handles URIs whose scheme equals UriScheme by splitting them into a Container and a BasePath and
 * rebuilding Location from those two values. CanHandle parses the URI itself and does not call the
 * base class, so user info, port and address are not read from the URI.
 */
using System;
using System.IO;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage
{
    public class AzureBlobServer : AbstractStorageServer
    {
        public AzureBlobServer()
        {
        }

        public override bool CanHandle(string filePath)
        {
            var result = false;
            // check if absolute
            if (Uri.TryCreate(filePath, UriKind.Absolute, out var uri) && uri.Scheme == UriScheme)
            {
                Location = uri;
                result = true;
            }

            // A rejected path assigns null, which the setter turns into an empty Container and
            // BasePath.
            if (!result)
                Location = null;

            return result;
        }

        public override Uri Location
        {
            get
            {
                return new Uri(UriScheme + "://" + Container + BasePath);
            }
            protected internal set
            {
                try
                {
                    Container = value?.Host ?? string.Empty;
                    BasePath = value?.AbsolutePath ?? string.Empty;
                }
                catch {}
            }
        }

        public override Stream Open(Uri location, FileAccess access)
        {
            return null;
        }

        public override eCredTypes CredType
        {
            get => eCredTypes.USERPASS;
            set
            {
            }
        }
        public string Container { get; set; } = "Container";
        public string BasePath { get; set; } = "/BASEDIR";
        public string Api { get; set; } = "2023-08-23";

        /// <summary>
        /// Public and writable; CanHandle and the Location getter both use it.
        /// </summary>
        public static string UriScheme = "azure";
    }
}
