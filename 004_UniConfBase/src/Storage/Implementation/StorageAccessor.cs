namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using DE.Velmerix.UniConf.Base.Basics;
    using DE.Velmerix.UniConf.Base.Basics.Exceptions;
    using DE.Velmerix.UniConf.Base.Model;
    using DE.Velmerix.UniConf.Base.Model.DataLogger;

    /// <summary>
    /// Base class for a path to a storage with some default implementations for accessing the storage.
    /// </summary>
    public abstract class StorageAccessor : IStorageAccessor, IDisposable
    {
        /// <summary>
        /// Constant part added as file extension if it is DNV, TB and KBD related data.
        /// </summary>
        protected const string At = "@";

        /// <summary>
        /// Constant part of path to config file.
        /// </summary>
        protected const string CfgPathPrefix = "/CFG_";

        /// <summary>
        /// Constant part which some file name suffer.
        /// </summary>
        protected const string VelmerixExtension = ".VELMERIX";

        /// <summary>
        /// Constant part to data path.
        /// </summary>
        protected const string DataDir = "/DATA";

        /// <summary>
        /// Constant part of path to config file.
        /// </summary>
        protected const string DnvPathPrefix = "/DNV_";

        /// <summary>
        /// Constant part to get an absolute path for an uc3 compatible FTP server.
        /// </summary>
        protected const string FtpAbsolutePrefix = "/%2F";

        /// <summary>
        /// Constant part of the meta info measurement.
        /// </summary>
        protected const string MetaFilePath = "/METAINFO.VELMERIX";

        /// <summary>
        /// Constant part which a temporary file needs added to it's name.
        /// </summary>
        protected const string TmpSign = "~";

        /// <summary>
        /// Internal URI to the storage.
        /// </summary>
        private Uri uri;

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageAccessor" /> class.
        /// </summary>
        /// <param name="path">Path to the storage as a URI</param>
        protected StorageAccessor(Uri path)
        {
            this.Location = path;
        }

        /// <summary>
        /// Location of the storage.
        /// </summary>
        /// <value>Storage location as URI.</value>
        public Uri Location
        {
            [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Extending Type internal")]
            get
            {
                return this.uri;
            }

            protected set
            {
                this.uri = value;
            }
        }

        /// <summary>
        /// Determines whether a storage can be accessed locally.
        /// </summary>
        /// <value><code>true</code> if storage can be accessed locally, otherwise <code>false</code>.</value>
        public abstract bool IsLocal { get; }

        /// <summary>
        /// Creates a specific <see cref="IStorageAccessor"/> implementation for a given path.
        /// </summary>
        /// <param name="path">An URI with specific scheme to a storage.</param>
        /// <returns>A specific <see cref="IStorageAccessor"/> based on the given URI.</returns>
        public static IStorageAccessor CreateStorageAccessor(Uri path)
        {
            var result = default(IStorageAccessor);

            if (path != null)
            {
                // Uri.Scheme is always lower case, so these labels also match URIs written as
                // "FTP:" or "Zip:".
                switch (path.Scheme)
                {
                    case "ftp":
                        result = new FtpStorageAccessor(path);
                        break;
                    case "sftp":
                        result = new SftpStorageAccessor(path);
                        break;
                    case "zip":
                        result = new ZipStorageAccessor(path);
                        break;
                    default:
                        break;
                }
            }

            // A null path or any other scheme falls back to the file system accessor, which
            // receives the path unchanged, even when it is null.
            return result ?? new FileStorageAccessor(path);
        }

        /// <summary>
        /// Prepares the storage for use with a given logger.
        /// </summary>
        /// <param name="logger">Used to identify directory name.</param>
        /// <returns>True, if preparation was successful, otherwise false.</returns>
        public bool Prepare(IDataLogger logger)
        {
            // A location is needed because the root listing and every created directory are
            // resolved against it.
            if (this.Location == null)
            {
                throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionLocation);
            }

            var result = true;

            // A null URI lists the storage root, and this one listing is reused for the logger
            // folder check.
            var dirs = this.ListDirectories(null);

            if (!dirs.Contains(ResStorage.FtpRepository))
            {
                result = this.CreateDir(new Uri(ResStorage.Repository, UriKind.Relative));
            }

            // Logger folders are only created once the repository step has succeeded; a failed
            // repository directory fails the whole preparation.
            if (result)
            {
                // The logger must not be null; its SerNo selects the logger folder.
                result &= this.CreateLoggerDirs(dirs, logger.SerNo);
            }

            return result;
        }

        /// <summary>
        /// Prepares the storage for use.
        /// </summary>
        /// <param name="serNr">Serial number of a logger.</param>
        /// <returns>True, if preparation was successful, otherwise false.</returns>
        public bool Prepare(string serNr)
        {
            if (this.Location == null)
            {
                throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionLocation);
            }

            var result = true;

            var dirs = this.ListDirectories(null);

            if (!dirs.Contains(ResStorage.FtpRepository))
            {
                result = this.CreateDir(new Uri(ResStorage.Repository, UriKind.Relative));
            }

            if (result)
            {
                result = this.CreateLoggerDirs(dirs, serNr);
            }

            return result;
        }

        /// <summary>
        /// Writes data provided by a stream to a given type path within the storage.
        /// </summary>
        /// <param name="logger">Logger which sent the configuration (used to determine the corresponding path).</param>
        /// <param name="stream">Stream holding the data to stream to the storage.</param>
        /// <param name="type">Type of logger configuration (used to determine the corresponding path).</param>
        /// <param name="direct">Indicates, whether to use the DIRECT <paramref name="type"/> path or not.</param>
        /// <param name="repository">Indicates, whether also repository version needs to be written or not.</param>
        /// <returns><code>true</code>, if writing was successful, otherwise <code>false</code>.</returns>
        public bool Write(IDataLogger logger, Stream stream, ConfigurationType type, bool direct, bool repository)
        {
            var repoPath = string.Empty;
            // DIRECT and CONFIG are sibling folders inside the logger folder, both created by
            // CreateLoggerDirs.
            var path = direct ? ResStorage.FtpDirect : ResStorage.FtpConfig;

            // Firmware, license and transport files get no repository copy, so the caller's
            // repository flag is overridden for them. Measurement and meta info keep the flag and
            // choose the repository name prefix. Any other type writes nothing and returns false.
            switch (type)
            {
                case ConfigurationType.Firmware:
                    path = path + "/" + ResStorage.FirmwareFile;
                    repository = false;
                    break;
                case ConfigurationType.License:
                    path = path + "/" + ResStorage.LicenseFile;
                    repository = false;
                    break;
                case ConfigurationType.Measurement:
                    path = path + "/" + ResStorage.MeasurementConfigFile;
                    repoPath = CfgPathPrefix;
                    break;
                case ConfigurationType.Transport:
                    path = path + "/" + ResStorage.TransportConfigFile;
                    repository = false;
                    break;
                case ConfigurationType.MetaInfoMeasurement:
                    // MetaFilePath already starts with a slash, so no separator is added here.
                    path += MetaFilePath;
                    repoPath = DnvPathPrefix;
                    break;
                default:
                    return false;
            }

            // The target is relative to the storage root, below the folder named by
            // SerialNumber.GetFileSerNo for the logger's serial number.
            var absPath = SerialNumber.GetFileSerNo(logger.SerNo) + "/" + path;

            // write file to specific location
            var result = this.Transfer(stream, absPath);

            // write file to repository
            if (result && repository)
            {
                // The first transfer has read the stream to its end. Rewinding lets the same data
                // be written again, so the stream must be seekable.
                stream.Seek(0, SeekOrigin.Begin);

                // The logger's own configuration wins; the project configuration is used only when
                // the logger has none.
                var current = logger.Configuration ?? logger.Project.Configuration;

                // Example: a measurement configuration with Guid
                // 0f8fad5b-d9cb-469f-a165-70867728950e is stored as repository +
                // "/CFG_0F8FAD5B-D9CB-469F-A165-70867728950E.VELMERIX". UniCan3 loggers are named
                // by Guid3 instead.
                absPath = ResStorage.FtpRepository + repoPath + (logger is UniCan3Logger ?
                                                                current.Guid3.ToString().ToUpper(CultureInfo.InvariantCulture) :
                                                                current.Guid.ToString().ToUpper(CultureInfo.InvariantCulture)) + VelmerixExtension;

                // The result of the repository copy is ignored; the return value reports only the
                // write to the logger folder.
                this.Transfer(stream, absPath);
            }

            return result;
        }

        /// <summary>
        /// Writes data provided by a stream to the repository with a given type path within the storage.
        /// </summary>
        /// <param name="stream">Stream holding the data to stream to the storage.</param>
        /// <param name="type">Type of logger configuration (used to determine the corresponding path).</param>
        /// <param name="guid">Guid to use as storage name of repository file.</param>
        /// <returns><code>true</code>, if writing was successful, otherwise <code>false</code>.</returns>
        public bool WriteRepository(Stream stream, ConfigurationType type, string guid)
        {
            var result = true;
            var repoPath = string.Empty;

            // Only measurement and meta info have repository files; other types write nothing and
            // return false.
            switch (type)
            {
                case ConfigurationType.Measurement:
                    repoPath = CfgPathPrefix;
                    break;
                case ConfigurationType.MetaInfoMeasurement:
                    repoPath = DnvPathPrefix;
                    break;
                default:
                    result = false;
                    break;
            }

            if (result)
            {
                // Rewinding writes the whole stream, wherever the caller left its position.
                stream.Seek(0, SeekOrigin.Begin);

                // The guid is upper-cased with the invariant culture so names agree with those
                // Write builds for the same GUID text. A null guid throws here.
                var absPath = ResStorage.FtpRepository + repoPath + guid.ToUpper(CultureInfo.InvariantCulture) + VelmerixExtension;

                result = this.Transfer(stream, absPath);
            }

            return result;
        }

        /// <summary>
        /// Writes a file with absolute path for logger data based on the logger serial number.
        /// </summary>
        /// <param name="logger">Logger which represents the data, required to decide which path to use.</param>
        /// <param name="stream">A data steam which represents the data to write.</param>
        /// <param name="filename">Fale name of the data file to be written.</param>
        /// <returns><code>true</code>, if writing was successful, otherwise <code>false</code>.</returns>
        public bool WriteData(IDataLogger logger, Stream stream, string filename)
        {
            return this.WriteData(logger.SerNo, stream, filename);
        }

        /// <summary>
        /// Writes a file with absolute path for logger data based on the logger serial number.
        /// </summary>
        /// <param name="loggerSerNr">Serial number of the logger to which the data belongs to.</param>
        /// <param name="stream">A data steam which represents the data to write.</param>
        /// <param name="filename">File name of the data file to be written.</param>
        /// <returns><code>true</code>, if writing was successful, otherwise <code>false</code>.</returns>
        public bool WriteData(string loggerSerNr, Stream stream, string filename)
        {
            // Example: file "a.bin" goes to "<serial folder>/DATA/a.bin";
            // AltDirectorySeparatorChar is '/' on every platform.
            var absPath = SerialNumber.GetFileSerNo(loggerSerNr) + DataDir;
            absPath = absPath + Path.AltDirectorySeparatorChar + filename;

            return this.Transfer(stream, absPath);
        }

        /// <summary>Writes data provided by a stream to a given path.</summary>
        /// <param name="stream">Stream which provides the data to write.</param>
        /// <param name="path">Absolute path as URI within the storage were to write the data.</param>
        /// <returns><code>true</code>, if writing was successful, otherwise <code>false</code></returns>
        public abstract bool Transfer(Stream stream, string path);

        /// <summary>
        /// Creates an absolute URI from a path.
        /// </summary>
        /// <param name="path">Path to convert to an absolut URI</param>
        /// <returns>Absolute URI of path</returns>
        protected abstract Uri CreateAbsoluteUri(string path);

        /// <summary>
        /// Create absolute URI for path.
        /// </summary>
        /// <param name="path">Path from which the URI should be created, only relative path allowed</param>
        /// <returns>URI combined with local path and passed relative path</returns>
        protected virtual Uri CreateAbsoluteUri(Uri path)
        {
            Uri result;

            if (path != null)
            {
                // A given URI is resolved by its original text, so a relative path stays relative
                // to the storage.
                result = this.CreateAbsoluteUri(path.OriginalString);
            }
            else
            {
                // Without a path, the storage's own path and query are resolved instead.
                result = this.CreateAbsoluteUri(this.uri.PathAndQuery);
            }

            return result;
        }

        /// <summary>
        /// Creates directory at path.
        /// </summary>
        /// <param name="path">Relative URI used to combine absolute storage path and path for conversion</param>
        /// <returns><code>true</code> if the directory was created successfully, otherwise <code>false</code></returns>
        protected abstract bool CreateDir(Uri path);

        /// <summary>Lists all directories in a given directory.</summary>
        /// <param name="path">Path as <see cref="Uri"/> to the directory or <code>null</code> for the root directory.</param>
        /// <returns>An array with directory names available in the given directory.</returns>
        protected abstract Collection<string> ListDirectories(Uri path);

        /// <summary>
        /// Prepares the storage for a given logger, create all necessary folders.
        /// </summary>
        /// <param name="dirs">Directories in the storage root.</param>
        /// <param name="serNo">Serial number of a logger.</param>
        /// <returns>true if all folders exist, otherwise false</returns>
        private bool CreateLoggerDirs(Collection<string> dirs, string serNo)
        {
            var loggerDir = SerialNumber.GetFileSerNo(serNo);

            var result = true;

            try
            {
                // Subfolders are created only together with a new logger folder. When the logger
                // folder already exists, they are not checked and the result stays true.
                if (!dirs.Contains(loggerDir))
                {
                    result = this.CreateDir(new Uri(loggerDir, UriKind.Relative));
                    // &= evaluates every CreateDir, so one failed folder does not stop the others
                    // from being tried. The result is false if any of them failed.
                    result &= this.CreateDir(new Uri(loggerDir + "/" + ResStorage.FtpArchive, UriKind.Relative));
                    result &= this.CreateDir(new Uri(loggerDir + "/" + ResStorage.FtpConfig, UriKind.Relative));
                    result &= this.CreateDir(new Uri(loggerDir + "/" + ResStorage.FtpData, UriKind.Relative));
                    result &= this.CreateDir(new Uri(loggerDir + "/" + ResStorage.FtpDirect, UriKind.Relative));
                    result &= this.CreateDir(new Uri(loggerDir + "/" + ResStorage.FtpError, UriKind.Relative));
                    result &= this.CreateDir(new Uri(loggerDir + "/" + ResStorage.FtpSom, UriKind.Relative));
                }
            }
            catch
            {
                // Any exception while creating folders becomes false instead of leaving Prepare.
                result = false;
            }

            return result;
        }

        /// <summary>Makes sure that all resources are disposed.</summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Dispose(bool) does the work; SuppressFinalize stops a subclass finalizer from
            // running after an explicit dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called by <see cref="Dispose()"/> to release the resources used by the storage accessor.
        /// </summary>
        /// <param name="disposing">
        /// This flag only indicates whether the <see cref="Dispose()"/> method has been called.
        /// Values: <code>true</code>, is explicitly called otherwise <code>false</code>.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
