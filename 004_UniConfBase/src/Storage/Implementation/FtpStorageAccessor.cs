namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Net;

    /// <summary>
    /// Implements access to a storage via FTP.
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public class FtpStorageAccessor : StorageAccessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FtpStorageAccessor" /> class.
        /// </summary>
        /// <param name="ftpPath">Path to the FTP storage</param>
        internal FtpStorageAccessor(Uri ftpPath)
            : base(ftpPath)
        {
        }

        /// <summary>
        /// Determines whether a storage can be accessed locally.
        /// </summary>
        /// <value><code>true</code> if storage can be accessed locally, otherwise <code>false</code>.</value>
        public override bool IsLocal => false;

        /// <summary>Writes data provided by a stream to a given path.</summary>
        /// <param name="stream">Stream which provides the data to write.</param>
        /// <param name="path">Absolute path as URI within the storage were to write the data.</param>
        /// <returns><code>true</code>, if writing was successful, otherwise <code>false</code></returns>
        public override bool Transfer(Stream stream, string path)
        {
            // The data is uploaded under the name with a trailing "~" (e.g. "cfg.xml~"), and the
            // old file is deleted and the new one renamed only after the upload has finished.
            var newFileName = path + "~";
            var result = false;

            var newUri = this.CreateAbsoluteUri(newFileName);

            var request = WebRequest.Create(newUri) as FtpWebRequest;
            request.Method = "STOR";
            var reqStream = request.GetRequestStream();

            // Copies in 4096-byte chunks until Read returns 0, starting at the stream's current
            // position.
            var buffer = new byte[4096];
            var count = stream.Read(buffer, 0, buffer.Length);
            while (count != 0)
            {
                reqStream.Write(buffer, 0, count);
                count = stream.Read(buffer, 0, buffer.Length);
            }

            // Closing the request stream completes the upload, so it must come before GetResponse;
            // an upload failure throws here rather than returning false.
            reqStream.Close();
            var response = request.GetResponse();
            response.Close();
            request.Abort();

            // delete old file
            var curUri = this.CreateAbsoluteUri(path);

            // no error handling is required if file delete fails, e.g. cause a new file is used.
            request = WebRequest.Create(curUri) as FtpWebRequest;
            request.Method = "DELE";
            // A delete failure surfaces as a WebException, which is swallowed so that a first
            // write still reaches the rename.
            try
            {
                response = request.GetResponse();
            }
            catch (WebException)
            {
            }
            finally
            {
                response.Close();
                request.Abort();
            }

            // RenameTo holds only the file name, so the renamed file stays in the directory of the
            // temporary file.
            request = WebRequest.Create(newUri) as FtpWebRequest;
            request.Method = "RENAME";
            request.RenameTo = Path.GetFileName(curUri.LocalPath);

            try
            {
                response = request.GetResponse();
                result = true;
            }
            catch
            {
                // Any failure of the rename yields false, and the "~" file is then left on the
                // server.
                result = false;
            }
            finally
            {
                response.Close();
                request.Abort();
            }

            return result;
        }

        /// <summary>
        /// Creates an absolute URI from a path.
        /// </summary>
        /// <param name="path">Path to convert to an absolut URI</param>
        /// <returns>Absolute URI of path</returns>
        protected override Uri CreateAbsoluteUri(string path)
        {
            var uriBuilder = new UriBuilder(this.Location);
            // A leading "/" roots the path at the server root; otherwise the path is appended
            // straight to Location's path, so that path needs a trailing slash to act as a
            // directory.
            if (path.StartsWith("/", StringComparison.InvariantCulture))
            {
                uriBuilder.Path = FtpAbsolutePrefix + path.Substring(1);
            }
            else
            {
                uriBuilder.Path = FtpAbsolutePrefix + uriBuilder.Path.Substring(1) + path;
            }

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Creates new directory at path.
        /// </summary>
        /// <param name="path">Relative URI used to combine absolute storage path and path for conversion</param>
        /// <returns><code>true</code> if the directory was created successfully, otherwise <code>false</code></returns>
        protected override bool CreateDir(Uri path)
        {
            var fullPath = this.CreateAbsoluteUri(path);
            var result = false;

            var request = WebRequest.Create(fullPath);
            WebResponse response = null;
            request.Method = "MKD";

            try
            {
                response = request.GetResponse();
                result = true;
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }

                if (request != null)
                {
                    request.Abort();
                }
            }

            return result;
        }

        /// <summary>Lists all directories in a given directory.</summary>
        /// <param name="path">Path as <see cref="Uri"/> to the directory or <code>null</code> for the root directory.</param>
        /// <returns>An array with directory names available in the given directory.</returns>
        protected override Collection<string> ListDirectories(Uri path)
        {
            var fullPath = this.CreateAbsoluteUri(path);
            Collection<string> folders = null;

            var request = WebRequest.Create(fullPath);
            request.Method = "NLST";

            var response = request.GetResponse();
            var reader = new StreamReader(response.GetResponseStream());

            folders = new Collection<string>();
            string name;

            // Every line of the NLST reply is added unfiltered; an empty reply gives an empty
            // collection, not null.
            while ((name = reader.ReadLine()) != null)
            {
                folders.Add(name);
            }

            reader.Close();
            response.Close();
            request.Abort();

            return folders;
        }
    }
}
