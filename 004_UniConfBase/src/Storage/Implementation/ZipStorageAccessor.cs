namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;

    /// <summary>
    /// Implementation for access to a storage kept in a zip archive (zip:///path/archive.zip): directories and files
    /// of the storage are entries of the archive, which is created on first write.
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public class ZipStorageAccessor : StorageAccessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZipStorageAccessor" /> class.
        /// </summary>
        /// <param name="zipPath">Path of the zip archive as a URI</param>
        internal ZipStorageAccessor(Uri zipPath)
            : base(zipPath)
        {
        }

        /// <summary>
        /// Determines whether a storage can be accessed locally.
        /// </summary>
        /// <value><code>true</code> if storage can be accessed locally, otherwise <code>false</code>.</value>
        public override bool IsLocal => true;

        /// <summary>
        /// Path of the archive in the file system.
        /// </summary>
        private string ArchivePath => Uri.UnescapeDataString(this.Location.AbsolutePath).TrimEnd('/');

        /// <summary>Writes data provided by a stream to a given path.</summary>
        /// <param name="stream">Stream which provides the data to write.</param>
        /// <param name="path">Absolute path as URI within the storage were to write the data.</param>
        /// <returns><code>true</code>, if writing was successful, otherwise <code>false</code></returns>
        public override bool Transfer(Stream stream, string path)
        {
            var name = this.EntryName(this.CreateAbsoluteUri(path));

            try
            {
                // Update mode creates the archive file when it does not exist yet.
                using (var archive = ZipFile.Open(this.ArchivePath, ZipArchiveMode.Update))
                {
                    // Any entry with this name is deleted first, because a zip archive can hold
                    // several entries with one name.
                    archive.GetEntry(name)?.Delete();
                    using (var entry = archive.CreateEntry(name).Open())
                    {
                        // Copies from the stream's current position; the archive is written out
                        // when it is disposed.
                        stream.CopyTo(entry);
                    }
                }

                return true;
            }
            catch (IOException)
            {
                // Only an IOException turns into false; other exceptions reach the caller.
                return false;
            }
        }

        /// <summary>
        /// Creates an absolute URI from a path.
        /// </summary>
        /// <param name="path">Path to convert to an absolut URI</param>
        /// <returns>Absolute URI of path</returns>
        protected override Uri CreateAbsoluteUri(string path)
        {
            var root = new UriBuilder(this.Location) { Path = this.ArchivePath + "/" };
            return new Uri(root.Uri, path);
        }

        /// <summary>
        /// Creates new directory at path.
        /// </summary>
        /// <param name="path">Relative URI used to combine absolute storage path and path for conversion</param>
        /// <returns><code>true</code> if the directory was created successfully, otherwise <code>false</code></returns>
        protected override bool CreateDir(Uri path)
        {
            // Directory entries are names ending in '/'; an existing one is not added twice.
            var name = this.EntryName(this.CreateAbsoluteUri(path)).TrimEnd('/') + "/";

            try
            {
                using (var archive = ZipFile.Open(this.ArchivePath, ZipArchiveMode.Update))
                {
                    if (archive.GetEntry(name) == null)
                    {
                        archive.CreateEntry(name);
                    }
                }

                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>Lists all directories in a given directory.</summary>
        /// <param name="path">Path as <see cref="Uri"/> to the directory or <code>null</code> for the root directory.</param>
        /// <returns>An array with directory names available in the given directory.</returns>
        protected override Collection<string> ListDirectories(Uri path)
        {
            // For a null path the base class resolves the location's own path, which EntryName
            // turns into "", so the archive root is listed.
            var prefix = this.EntryName(this.CreateAbsoluteUri(path)).TrimEnd('/');
            prefix = prefix.Length == 0 ? string.Empty : prefix + "/";
            var folders = new Collection<string>();

            // A missing archive lists no folders, so Prepare then creates all of them.
            if (File.Exists(this.ArchivePath))
            {
                using (var archive = ZipFile.OpenRead(this.ArchivePath))
                {
                    foreach (var entry in archive.Entries.Where(e => e.FullName.StartsWith(prefix, StringComparison.Ordinal)))
                    {
                        var rest = entry.FullName.Substring(prefix.Length);
                        var end = rest.IndexOf('/');
                        // Only the first segment after the prefix counts, and only when a '/'
                        // follows it. Files directly under the prefix are not listed, while
                        // folders implied by deeper entries are.
                        if (end > 0 && !folders.Contains(rest.Substring(0, end)))
                        {
                            folders.Add(rest.Substring(0, end));
                        }
                    }
                }
            }

            return folders;
        }

        /// <summary>Name of the archive entry an absolute URI of the storage stands for.</summary>
        /// <param name="uri">Absolute URI within the archive.</param>
        /// <returns>Entry name, relative to the archive's root.</returns>
        private string EntryName(Uri uri)
        {
            // AbsolutePath is escaped; unescaping it keeps its length in step with ArchivePath,
            // e.g. "/data/store.zip/123/DATA/a.bin" gives "123/DATA/a.bin".
            return Uri.UnescapeDataString(uri.AbsolutePath).Substring(this.ArchivePath.Length).TrimStart('/');
        }
    }
}
