/*
 * Storage backends selected by URI scheme. In both classes CanHandle tests a path and stores the
 * parsed address in Location, resetting Location to null when the path is refused, so Location
 * reflects the last path checked. MedapServer accepts medap URIs, keeps host, port and path itself
 * and always reports certificate credentials; SftpStorage leaves parsing to the base class and
 * accepts only the sftp scheme. Neither returns a usable stream from Open.
 */
using System;
using System.IO;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage
{
    using AesCallbackDef = DE.Velmerix.Library.Ucfs.AesCallbackDef;

    /// <summary>
    /// Backend for reading and writing data using MEDAP protocol.
    /// </summary>
    public class MedapServer : AbstractStorageServer
    {
        // members

        /// <summary>
        /// The URI scheme for the storage as string.
        /// </summary>
        public static string UriScheme = "medap";


        // enumerations

        /// <inheritdoc/>
        public override eCredTypes CredType
        {
            get
            {
                return eCredTypes.CERTIFICATE;
            }
            // Assigned values are ignored, so CredType stays CERTIFICATE.
            set
            {
            }
        }

        /// <inheritdoc/>
        public override Uri Location
        {
            get
            {
                return new Uri(String.Format("medap://{0}:{1}{2}", Host, Port, BasePath));
            }

            protected internal set
            {
                // Exceptions raised while reading the URI are discarded, so this setter never
                // throws.
                try
                {
                    Host = (null != value) ? value.Host : String.Empty;
                    BasePath = (null != value) ? value.AbsolutePath : String.Empty;
                    int port = (null != value) ? value.Port : 0;
                    Port = (uint)((port > 0) ? port : 443);
                }
                catch { }
            }
        }


        // properties

        public string Host { get; set; }
        public string BasePath { get; set; }

        /// <summary>
        /// These settings are only stored; no code in this class reads them.
        /// </summary>
        public bool CheckRootCA { get; set; }
        public string RootCA { get; set; }

        public bool CheckCert { get; set; }
        public string ClientCert { get; set; }
        public Base.Basics.MappedString ClientKey { get; set; }
        public Base.Basics.MappedString ClientKeyPass { get; set; }

        public bool CheckLogin { get; set; }
        public Base.Basics.MappedString LiUsername { get; set; }
        public Base.Basics.MappedString LiPassword { get; set; }

        public bool HasAuxServer { get; set; }
        public string AuxHost { get; set; }
        public uint AuxPort { get; set; }
        public string AuxBasePath { get; set; }


        // methods

        public override bool CanHandle(string filePath)
        {
            bool retVal = false;

            if ((Uri.TryCreate(filePath, UriKind.Absolute, out Uri uri))
                && (uri.Scheme == UriScheme))
            {

                // Assigning Location splits the URI into Host, BasePath and Port as a side effect
                // of the check.
                Location = uri;
                retVal = true;
            }

            if (!retVal)
            {

                // Any refused path, including one that is not an absolute URI, clears the stored
                // address.
                Location = null;
            }
            return retVal;
        }



        // unimplemented members

        public override Stream Open(Uri location, FileAccess access)
        {
            // Returns null whatever the location or access mode.
            return null;
        }
    }

    public class SftpStorage : AbstractStorageServer
    {
        // members

        public const string UriSchemeSftp = "sftp";


        // enumerations

        /// <inheritdoc/>
        public override eCredTypes CredType { get; set; } = eCredTypes.USERPASS;


        // methods

        /// <inheritdoc/>
        public override bool CanHandle(string filePath)
        {
            var result = base.CanHandle(filePath);
            // The || short-circuits, so Location.Scheme is read only after the base class accepted
            // the path; a URI with any other scheme is refused and clears Location.
            if (result == false || Location.Scheme != UriSchemeSftp)
            {
                Location = null;
                result = false;
            }
            return result;
        }



        // unimplemented members
        public override Stream Open(Uri location, FileAccess access)
        {
            // It is impossible for a Stream to access the data stored on an SFTP server.
            throw new NotSupportedException("SFTP stream access is not supported.");
        }
    }
}
