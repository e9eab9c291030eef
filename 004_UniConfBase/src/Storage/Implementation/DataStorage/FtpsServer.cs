using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage
{
    /// <summary>
    /// This class provides FTPS client server access.
    /// </summary>
    public class FtpsServer : AbstractStorageServer
    {
        const string At = "@";
        private const string TmpSign = "~";
        private const string FtpAbsolutePrefix = "/%2F";
        private bool disposed;
        /// <summary>
        /// The request of the last Open; it is aborted when a new location is checked and on
        /// dispose.
        /// </summary>
        private FtpWebRequest request;

        /// <summary>
        /// This property holds the server certificate verification mode.
        /// </summary>
        public bool VerifyServerCert { get; set; }

        /// <summary>
        /// This property hold the host name verification mode.
        /// </summary>
        public bool VerifyServerUri { get; set; }

        /// <summary>
        /// This property holds the root certificate describing string.
        /// </summary>
        public string RootCertificateInfo { get; set; }

        /// <summary>
        /// This property holds the root certificate data.
        /// </summary>
        public byte[] RootCertificate { get; set; }


        /// <summary>
        /// This property holds the explicity TLS connection mode flag.
        /// </summary>
        public bool ExplicitTLS { get; set; } = true;

        /// <summary>
        /// This method returns the FTP login credentials.
        /// </summary>
        public override eCredTypes CredType { get; set; } = eCredTypes.USERPASS;

        /// <summary>
        /// C'tor
        /// </summary>
        public FtpsServer() : base()
        {
        }

        /// <summary>
        /// This method handles ftps URIs.
        /// </summary>
        /// <param name="filePath">The path or URI to handle.</param>
        /// <returns>True if the URI is handled.</returns>
        public override bool CanHandle(String filePath)
        {

            var result = base.CanHandle(filePath);

            // Only ftps locations are handled; any other scheme clears Location.
            if (!result || (Location.Scheme != "ftps"))
            {
                Location = null;
                result = false;
            }

            // reset request
            if (request != null)
            {
                // Drops any request left from a previous location.
                request.Abort();
                request = null;
            }

            return result;
        }

        /// <summary>
        /// This method opens the desired FTP connection for <see cref="FileAccess.Read"/> or <see cref="FileAccess.Write"/> operations.
        /// </summary>
        /// <param name="location">The <see cref="Uri"/> to open.</param>
        /// <param name="access">The <see cref="FileAccess"/> mode.</param>
        /// <returns>A <see cref="Stream"/> object to work with.</returns>
        public override Stream Open(Uri location, FileAccess access)
        {
            // uri
            var uri = Validate(location);

            // check
            if (uri == null)
            {
                var pa = (ParameterInfo[])MethodInfo.GetCurrentMethod().GetParameters();
                // Reports the first parameter, location, as the invalid one.
                throw new ArgumentException(Resources.ArgumentExceptionValue, pa[0].Name);
            }

            // check mode
            if (ExplicitTLS == false)
            {
                // Only explicit TLS is supported. The request starts as plain FTP and is upgraded
                // through EnableSsl, which has no implicit mode.
                throw ExceptionRaiser.NotSupported();
            }

            // create request
            this.request = (FtpWebRequest)FtpWebRequest.Create(uri);
            // TLS comes from EnableSsl because Validate hands FtpWebRequest an ftp URI.
            request.EnableSsl = true;
            // set mode
            if (access == FileAccess.Read)
            {
                request.Method = WebRequestMethods.Ftp.DownloadFile;
            }
            else if (access == FileAccess.Write)
            {
                request.Method = WebRequestMethods.Ftp.UploadFile;
            }
            else
            {
                // Only Read or Write is accepted; ReadWrite is rejected before any request is
                // sent.
                throw ExceptionRaiser.NotSupported();
            }

            // operate
            Stream str = null;
            // Credentials must be set on every request because Validate drops the user info from
            // the URI.
            request.Credentials = new NetworkCredential(UserName, (string)Password);

            try
            {
                if (access == FileAccess.Read)
                {
                    str = ((FtpWebResponse)request.GetResponse()).GetResponseStream();
                }
                else if (access == FileAccess.Write)
                {
                    // The caller owns the returned stream and must close it.
                    str = request.GetRequestStream();
                }
            }
            catch (WebException)
            {
                throw;
            }

            return str;
        }

        /// <summary>
        /// This method writes an input stream into the FTP connection.
        /// </summary>
        /// <param name="inStream">The input stream to write.</param>
        /// <param name="location">The destinatin URL to write to.</param>
        public override void Write(Stream inStream, Uri location)
        {
            // The data is uploaded under a sibling name ending in "~", then the old target is
            // deleted and the temporary file is renamed. The target is only replaced after the
            // upload has finished.
            var tmp = new Uri(location.AbsoluteUri + TmpSign);

            base.Write(inStream, tmp);
            FtpWebRequest request = WebRequest.Create(Validate(location)) as FtpWebRequest;
            // Each request is new, so TLS and credentials have to be set again, here and for the
            // rename.
            request.EnableSsl = true;
            request.Credentials = new NetworkCredential(UserName, (string)Password);
            request.Method = WebRequestMethods.Ftp.DeleteFile;
            FtpWebResponse response = null;

            try
            {
                // A WebException, e.g. because no target exists yet, is ignored so the rename
                // still runs.
                response = request.GetResponse() as FtpWebResponse;
                response.Close();
            }

            catch (WebException)
            {
            }

            finally
            {
                if (response != null)
                {
                    response.Close();
                }

                request.Abort();
            }

            request = WebRequest.Create(Validate(tmp)) as FtpWebRequest;
            request.EnableSsl = true;
            request.Credentials = new NetworkCredential(UserName, (string)Password);
            request.Method = WebRequestMethods.Ftp.Rename;
            // RenameTo takes only the file name, so the rename stays in the same directory.
            request.RenameTo = Path.GetFileName(location.LocalPath);
            response = request.GetResponse() as FtpWebResponse;
            response.Close();
            request.Abort();
        }

        /// <summary>
        /// <para>This method realizes the common <see cref="System.IDisposable"/> pattern.</para>
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (request != null)
                    {
                        request.Abort();
                        request = null;
                    }
                }

                disposed = true;
                // Runs once; later calls do nothing.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// This method checks supplied URIs along the base storage properties.
        /// </summary>
        /// <param name="location">The URI to validate.</param>
        /// <returns>Null if mismatching otherwise the URI.</returns>
        protected override Uri Validate(Uri location)
        {
            var uri = base.Validate(location);
            if (uri == null)
            {
                return null;
            }
            uri = new Uri("ftp" + Uri.SchemeDelimiter + uri.Host + ResData.Colon + uri.Port.ToString() + FtpAbsolutePrefix + uri.PathAndQuery.Substring(1));
            return uri;
        }
    }
}
