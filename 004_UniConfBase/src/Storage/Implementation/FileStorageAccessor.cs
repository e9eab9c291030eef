namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Implementation for local access to file storages.
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public class FileStorageAccessor : StorageAccessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileStorageAccessor" /> class.
        /// </summary>
        /// <param name="filePath">Path of the file storage as a URI</param>
        internal FileStorageAccessor(Uri filePath)
            : base(filePath)
        {
        }

        /// <summary>
        /// Determines whether a storage can be accessed locally.
        /// </summary>
        /// <value><code>true</code> if storage can be accessed locally, otherwise <code>false</code>.</value>
        public override bool IsLocal => true;

        /// <summary>Writes data provided by a stream to a given path.</summary>
        /// <param name="stream">Stream which provides the data to write.</param>
        /// <param name="path">Absolute path as URI within the storage were to write the data.</param>
        /// <returns><code>true</code>, if writing was successful, otherwise <code>false</code></returns>
        public override bool Transfer(Stream stream, string path)
        {
            // Data goes to a sibling file ending in "~" first, so the target is only replaced once
            // the copy is complete.
            var newFileName = path + "~";
            var result = false;

            var newUri = this.CreateAbsoluteUri(newFileName);
            // FileMode.Create overwrites a temporary file left from an earlier attempt.
            Stream toStream = new FileStream(newUri.LocalPath, FileMode.Create);

            var buffer = new byte[4096];
            // Copies in chunks of 4096 bytes until Read returns 0 at the end of the stream.
            var count = stream.Read(buffer, 0, buffer.Length);

            while (count != 0)
            {
                toStream.Write(buffer, 0, count);
                count = stream.Read(buffer, 0, buffer.Length);
            }

            toStream.Close();

            var curUri = this.CreateAbsoluteUri(path);

            // Errors while copying propagate to the caller; only a failing delete or move returns
            // false.
            try
            {
                // File.Move does not overwrite, so the old file is removed first; Delete does
                // nothing when no file exists.
                File.Delete(curUri.LocalPath);
                File.Move(newUri.LocalPath, curUri.LocalPath);
                result = true;
            }
            catch
            {
                result = false;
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
            var uri = new Uri(this.Location, path);
            uri = new Uri(uri.Scheme + Uri.SchemeDelimiter + uri.Host + uri.PathAndQuery);

            return uri;
        }

        /// <summary>
        /// Creates new directory at path.
        /// </summary>
        /// <param name="path">Relative URI used to combine absolute storage path and path for conversion</param>
        /// <returns><code>true</code> if the directory was created successfully, otherwise <code>false</code></returns>
        protected override bool CreateDir(Uri path)
        {
            var fullPath = this.CreateAbsoluteUri(path);

            try
            {
                if (!Directory.Exists(fullPath.LocalPath))
                {
                    Directory.CreateDirectory(fullPath.LocalPath);
                }

                // A directory that already exists also counts as success; any exception returns
                // false.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Lists all directories in a given directory.</summary>
        /// <param name="path">Path as <see cref="Uri"/> to the directory or <code>null</code> for the root directory.</param>
        /// <returns>An array with directory names available in the given directory.</returns>
        protected override Collection<string> ListDirectories(Uri path)
        {
            var fullPath = this.CreateAbsoluteUri(path);
            // Returns the bare names of the direct subdirectories only, not full paths.
            return new Collection<string>(Directory.GetDirectories(fullPath.LocalPath, "*", SearchOption.TopDirectoryOnly).Select(Path.GetFileName).ToList());
        }
    }
}
