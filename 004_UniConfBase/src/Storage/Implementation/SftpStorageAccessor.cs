namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using Renci.SshNet;
    using Renci.SshNet.Sftp;

    /// <summary>
    /// Implements access to a storage via SFTP.
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public class SftpStorageAccessor : StorageAccessor
    {
        /// <summary>
        /// Internal sftp client data object
        /// </summary>
        private SftpClient sftpClient;

        /// <summary>
        /// Sftp host name
        /// </summary>
        private string sftpHost;

        /// <summary>
        /// Sftp port number
        /// </summary>
        private int sftpPort;

        /// <summary>
        /// Sftp user name
        /// </summary>
        private string sftpUsername;

        /// <summary>
        /// Sftp password
        /// </summary>
        private string sftpPassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="SftpStorageAccessor" /> class.
        /// </summary>
        /// <param name="sftpPath">Path to the Sftp storage</param>
        internal SftpStorageAccessor(Uri sftpPath)
            : base(sftpPath)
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
            if (!this.ConnectServer())
            {
                return false;
            }

            // The upload goes to a sibling file with "~" appended, so the file at path stays
            // intact until the whole stream has been written. For example, "conf/a.xml" is first
            // written as "conf/a.xml~".
            var newFileName = path + "~";
            var result = false;

            var newUri = this.CreateAbsoluteUri(newFileName);

            try
            {
                // The final argument true lets an earlier "~" file be overwritten. Any upload
                // error turns into a false result, and path is left untouched.
                this.sftpClient.UploadFile(stream, newUri.AbsolutePath, true, null);
                result = true;
            }
            catch
            {
                result = false;
            }

            if (result)
            {
                var curUri = this.CreateAbsoluteUri(path);

                // no error handling is required if file delete fails, e.g. cause a new file is used.
                try
                {
                    // The current file is removed first so that the rename below does not meet an
                    // existing target.
                    this.sftpClient.DeleteFile(curUri.AbsolutePath);
                }
                catch
                {
                }

                try
                {
                    // If the rename fails, the new data stays under the "~" name and the old file
                    // may already be gone. The method then returns false.
                    this.sftpClient.RenameFile(newUri.AbsolutePath, curUri.AbsolutePath);
                }
                catch
                {
                    result = false;
                }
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
            // A path starting with "/" replaces the location's path. Any other path is appended
            // with no separator added, so location path "/conf/" plus "a.xml" gives "/conf/a.xml".
            if (path.StartsWith("/", StringComparison.InvariantCulture))
            {
                uriBuilder.Path = path;
            }
            else
            {
                uriBuilder.Path = uriBuilder.Path + path;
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
            if (!this.ConnectServer())
            {
                return false;
            }

            var fullPath = this.CreateAbsoluteUri(path);
            var result = false;

            try
            {
                this.sftpClient.CreateDirectory(fullPath.AbsolutePath);
                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>Lists all directories in a given directory.</summary>
        /// <param name="path">Path as <see cref="Uri"/> to the directory or <code>null</code> for the root directory.</param>
        /// <returns>An array with directory names available in the given directory.</returns>
        protected override Collection<string> ListDirectories(Uri path)
        {
            // Connection and listing failures give an empty collection instead of an exception.
            var folders = new Collection<string>();

            if (!this.ConnectServer())
            {
                return folders;
            }

            var fullPath = this.CreateAbsoluteUri(path);

            IEnumerable<ISftpFile> files = null;
            try
            {
                files = this.sftpClient.ListDirectory(fullPath.AbsolutePath);
            }
            catch
            {
                return folders;
            }

            foreach (var fileInfo in files)
            {
                // Directory listings include "." and ".." entries. Only real subdirectories are
                // returned.
                if (fileInfo.IsDirectory && fileInfo.Name != "." && fileInfo.Name != "..")
                {
                    folders.Add(fileInfo.Name);
                }
            }

            return folders;
        }

        /// <summary>Connection to the Sftp server.</summary>
        /// <returns>bool : true for a successfull connection access</returns>
        private bool ConnectServer()
        {
            try
            {
                // A connected client is reused. A disconnected one is disposed and replaced by a
                // new client built from the current Location.
                if (this.sftpClient != null)
                {
                    if (this.sftpClient.IsConnected)
                    {
                        return true;
                    }

                    this.sftpClient.Dispose();
                    this.sftpClient = null;
                }

                if (this.Location == null)
                {
                    return false;
                }

                this.sftpHost = this.Location.DnsSafeHost;
                this.sftpPort = this.Location.Port;
                // UserInfo has the form "user:password" and is split at the first colon. Both
                // parts are percent-decoded, so "me%40x:p%3Aw" gives user "me@x" and password
                // "p:w".
                if (!string.IsNullOrEmpty(this.Location.UserInfo))
                {
                    int i = this.Location.UserInfo.IndexOf(':');
                    // A colon at index 0 is not taken as a separator. The whole UserInfo then
                    // becomes the user name.
                    if (i > 0)
                    {
                        this.sftpUsername = Uri.UnescapeDataString(this.Location.UserInfo.Substring(0, i));
                        this.sftpPassword = Uri.UnescapeDataString(this.Location.UserInfo.Substring(i + 1));
                    }
                    else
                    {
                        this.sftpUsername = Uri.UnescapeDataString(this.Location.UserInfo);
                        this.sftpPassword = string.Empty;
                    }
                }
                else
                {
                    this.sftpUsername = string.Empty;
                    this.sftpPassword = string.Empty;
                }

                // The client uses password authentication with the credentials parsed above. An
                // empty password is passed as is.
                this.sftpClient = new SftpClient(this.sftpHost, this.sftpPort, this.sftpUsername, this.sftpPassword);
                this.sftpClient.Connect();
            }
            catch
            {
                // Any exception while connecting, including from the constructor, counts as "not
                // connected".
                return false;
            }

            return this.sftpClient.IsConnected;
        }

        /// <summary>Frees ressources used by this object.</summary>
        /// <param name="disposing">
        /// This flag only indicates whether the <see cref="System.IDisposable.Dispose()"/> method has been called.
        /// Values: <code>true</code>, is explicitly called, otherwise <code>false</code>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The client is released only on an explicit Dispose, not on finalization.
            if (disposing && this.sftpClient != null)
            {
                this.sftpClient.Dispose();
                this.sftpClient = null;
            }

            base.Dispose(disposing);
        }
    }
}
