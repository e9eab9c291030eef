/*
 * Gives access to a logger card held in a UCFS container and copies its contents to a local folder
 * or to a storage accessor. Select must succeed first: it opens the volume and the container,
 * records capacities and used space, and reads the measurement and transport configurations into a
 * property dictionary. Write and WriteAll then read streams through the container, stamp outgoing
 * files with those properties, and either write them straight to disk or go through a temporary
 * file that is handed to the storage accessor. WriteAll splits each data stream into files bounded
 * by a cluster count and by changes of the start counter. Encryption settings and the key callback
 * chosen in the constructor are passed to every volume, container and stream the factory opens.
 */
namespace DE.Velmerix.UniConf.Base.Storage.Implementation {
  using DE.Velmerix.Library.Ucfs;
  using DE.Velmerix.Library.Ucfs.Rec09;
  using DE.Velmerix.Library.Ucfs.TCfg;
  using DE.Velmerix.Library.Ucfs.TCfgGeneric;
  using DE.Velmerix.UniConf.Base.Basics;
  using DE.Velmerix.UniConf.Base.Basics.Exceptions;
  using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Reflection;

  /// <summary>
  /// Implements the logger card storage access.
  /// </summary>
  public class CardAccessor : IDisposable {
    #region Constants

    /// <summary>
    /// Select matches these as substrings of the URI scheme, together with the file scheme, and the
    /// scheme must also contain the common scheme prefix.
    /// </summary>
    private const string SchemeOmni = "omni";
    private const string SchemeStfs = "stfs";

    /// <summary>The relative byte offset of the start counter in a data package.</summary>
    private const int OffsetStartCount = 0;

    /// <summary>The relative byte offset of the timestamp (in 1/10 µs) in a data package.</summary>
    private const int OffsetClusterTime = 8;

    /// <summary>The number of groups to use / exist on the logger card.</summary>
    private const uint NumberOfGroups = 32;

    /// <summary>
    /// The maximum file size in clusters.
    /// </summary>
    private const int MAXFILESIZECLUST = 2560;

    /// <summary>
    /// The reduced maximum file size in clusters
    /// to use for transfers to remote systems.
    /// </summary>
    private const int MAXFILESIZECLUST_REM = 128;
    #endregion

    #region Fields

    /// <summary>Encapsulates the free space feature on LS-Cards.</summary>
    private long availableContainer;

    /// <summary>The URI pointing to the card root folder.</summary>
    private Uri card;

    /// <summary>The capacity, i.e. storage size of the card.</summary>
    private long capacity;

    /// <summary>
    /// Set to -1 when opening the container fails; Select reads properties only while this is
    /// positive.
    /// </summary>
    private long capacityContainer;

    /// <summary>
    /// Remembered by defGetKey so that a key request with an empty serial number reuses the last
    /// non-empty one.
    /// </summary>
    private string lastSerialNo = string.Empty;

    /// <summary>
    /// The UCFS container representing the logger card.
    /// </summary>
    private IUcfsContainer container;

    /// <summary>Determines whether the instance has been disposed.</summary>
    private bool disposed;

    /// <summary>
    /// The factory to create streams and such.
    /// </summary>
    private IUcfsFactory factory;

    /// <summary>
    /// The serial number of the device the logger card belongs to.
    /// </summary>
    private string serNo;

    /// <summary>
    /// Container for the properties representing additional data.
    /// </summary>
    private Dictionary<string, IUcfsProperty> properties;

    /// <summary>
    /// The space occupied by the data.
    /// </summary>
    private long used;

    /// <summary>
    /// Transaction time taken from the log stream by WriteLog; it is used for the last file of
    /// every stream and is reset to null after WriteData has written all groups.
    /// </summary>
    private IUcfsTimeStampProperty taTimeProp;

    /// <summary>
    /// Start counter taken from the log stream by WriteLog; it sets the lowest start counter
    /// written to the last file of a stream.
    /// </summary>
    private IUcfsWordProperty taTimeScProp;

    #endregion

    #region Ctor

    /// <summary>
    /// Registers the Rec09 content provider with the shared UCFS registry once, before any instance
    /// can open a container or look up the measurement config provider.
    /// </summary>
    static CardAccessor() {
      IRec09ContentProvider.Register(UcfsRegistry.Instance);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CardAccessor"/> class.
    /// </summary>
    public CardAccessor() : this(false, null) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="CardAccessor"/> class.
    /// </summary>
    protected CardAccessor(bool mustEncr, AesCallbackDef getKey) {
      // Resets capacity, used space and the logger serial number; this constructor sets encryption
      // and the key callback directly, with no key vector.
      this.Init();
      this.mustEncr = mustEncr;
      this.getKey = getKey;
      this.rkv = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CardAccessor"/> class.
    /// </summary>
    /// <param name="rkv">Vectored callback to retrieve the required keys</param>
    public CardAccessor(CardAccessor.RequestKeyVector rkv) {
      // Key requests go through defGetKey, which forwards them to the given vector; encryption is
      // not forced.
      this.Init();
      this.mustEncr = false;
      this.getKey = defGetKey;
      this.rkv = rkv;
    }

    private readonly bool mustEncr;

    private readonly AesCallbackDef getKey;
    private readonly RequestKeyVector rkv;

    /// <summary>
    /// Builds the key callback for the vector constructor. An empty serial number is replaced by
    /// the last non-empty one seen, and any other value is stored for later calls. For example, a
    /// call with a serial number followed by a call with an empty one asks the vector twice for the
    /// same serial number.
    /// </summary>
    private Tuple<int, byte[], byte[]> defGetKey(string serialNo) {
      if (string.IsNullOrEmpty(serialNo)) {
        serialNo = this.lastSerialNo;
      } else {
        this.lastSerialNo = serialNo;
      }

      // With no vector, or when the vector returns null, the result is a tuple of zero and two
      // null arrays.
      return this.rkv?.Invoke(serialNo) ?? new Tuple<int, byte[], byte[]>(0, null, null);
    }

    #endregion

    #region Properties (public)

    /// <summary>
    /// Gets the amount of free space available on the card.
    /// </summary>
    public virtual long AvailableContainer {
      // Select stores -1 when the container cannot be opened; this getter reports that case as 0.
      get {
        if (this.availableContainer > 0) {
          return this.availableContainer;
        } else {
          return 0;
        }
      }

      protected set { this.availableContainer = value; }
    }

    /// <summary>
    /// Gets the capacity of the card.
    /// </summary>
    public virtual long Capacity {
      // Unlike the container values this is not clamped: after Select it is 1 for file schemes, -1
      // when opening the volume fails, and otherwise the volume capacity.
      get { return this.capacity; }
      protected set { this.capacity = value; }
    }

    /// <summary>
    /// Gets the capacity of the container.
    /// </summary>
    public virtual long CapacityContainer {
      // Negative values, such as the -1 from a failed container open, are reported as 0.
      get {
        if (this.capacityContainer > 0) {
          return this.capacityContainer;
        } else {
          return 0;
        }
      }

      protected set { this.capacityContainer = value; }
    }

    /// <summary>
    /// Gets the serial number of the logger this card belongs to.
    /// </summary>
    public virtual string LoggerSerNo {
      // Init resets this to the default serial number; ExtractFromTransport replaces it with the
      // serial number from the transport config.
      get { return this.serNo; }
      protected set { this.serNo = value; }
    }

    /// <summary>
    /// Gets the amount of space used by the logging data.
    /// </summary>
    public virtual long Used {
      get { return this.used; }
      protected set { this.used = value; }
    }

    #endregion

    #region IDisposable member

    /// <summary>
    /// Disposes an instance of the <see cref="CardAccessor" /> class
    /// </summary>
    public void Dispose() {
      // Only the container is released; the instance cannot select a card again after disposal
      // because the disposed flag blocks any further cleanup.
      this.Dispose(true);

      GC.SuppressFinalize(this);
    }

    #endregion

    #region Methods (public)

    /// <summary>
    /// Selects the logger card pointed to by the specified URI.
    /// </summary>
    /// <param name="uri">The URI to select the logger card for.</param>
    /// <returns>
    /// <c>true</c> if the URI is supported and a card is present,
    /// <c>false</c> otherwise.
    /// </returns>
    public bool Select(Uri uri) {
      // Starts as false, so a null URI or a scheme that does not match returns false and leaves no
      // card selected.
      var success = false;

      // Clears capacity, used space and serial number from any earlier selection before new values
      // are read.
      this.Init();

      if (uri == null) {
        this.card = null;
      } else {
        // The scheme must contain the common prefix and one of the omni, stfs or file substrings;
        // containment is tested, not equality.
        if (uri.Scheme.Contains(DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage.ResData.VelmerixSchemeSpace) &&
            (uri.Scheme.Contains(CardAccessor.SchemeOmni)
            || uri.Scheme.Contains(CardAccessor.SchemeStfs)
            || uri.Scheme.Contains(Uri.UriSchemeFile))) {

          success = true;

          // The card URI carries a read-mode query, so every stream later resolved against it
          // opens for reading.
          var querym = new Uri(ResLoggerConfig.Query + ResLoggerConfig.ModeRead, UriKind.Relative);
          this.card = new Uri(uri, querym);
          this.factory = UcfsRegistry.Instance.GetFactory(ResLoggerConfig.V0000);

          try {
            using (var volume = this.factory.OpenVolume(uri, this.mustEncr, this.getKey)) {
              // A file scheme has no real volume size, so the capacity is set to 1 as a marker
              // rather than read from the volume.
              this.Capacity = uri.Scheme.Contains(Uri.UriSchemeFile) ? 1 : volume.Capacity;
            }
          }
          catch (System.Runtime.InteropServices.SEHException) {
            this.Capacity = -1;
          }

          try {
            // The container stays open for the life of the instance and is closed only by Dispose;
            // all later reads go through it.
            this.container = this.factory.OpenContainer(uri, this.mustEncr, this.getKey);
            this.availableContainer = this.container.FreeSpace;
            this.capacityContainer = this.container.Capacity;
            // Used space is the total length of the 32 data streams plus the history and log
            // streams.
            this.used = CardAccessor.DetermineStreamSize(this.container);
          }
          catch (System.Runtime.InteropServices.SEHException) {
            this.availableContainer = -1;
            this.capacityContainer = -1;
            // Without a container the card is cleared, so Write and WriteAll throw
            // InvalidOperation until a later Select succeeds.
            this.card = null;
            success = false;
          }

          // Properties are read only when the container reports a positive capacity; an
          // IOException while reading them does not make the selection fail.
          if (this.capacityContainer > 0) {
            try {
              this.properties = this.ExtractProperties();
            }
            catch (IOException) {
              // Silence - this is ok, or best effort (to determine if the whole card is logger-rdy.
            }
          }
        }
      }

      return success;
    }

    /// <summary>
    /// Writes the data on this logger card to a local device-specific folder.
    /// </summary>
    /// <param name="target">The URI of the file containing the logging data</param>
    public void Write(Uri target) {
      // Both a target and a selected card are required, checked in that order.
      if (target == null) {
        throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod());
      } else if (this.card == null) {
        throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionCard);
      } else {
        IUcfsStream input = null;
        IUcfsStream output = null;

        try {
          // The output is opened first so that every extracted property can be stamped on it
          // before any content is copied.
          output = this.factory.OpenStream(target, this.mustEncr, this.getKey);

          SetProperties(output);

          var fragm = new Uri(target.Fragment, UriKind.Relative);
          // The target's fragment names the stream to read; resolving it against the card URI
          // keeps the card's read-mode query.
          var source = new Uri(this.card, fragm);

          input = this.container.OpenStream(source.Query + source.Fragment);
          // The provider is chosen by the fragment without its leading '#'.
          IUcfsContentProvider cprovider = this.factory.GetContentProvider(target.Fragment.Substring(1));

          var content = cprovider.ReadFrom(input);

          // Records are copied one at a time until the provider returns null, which marks the end
          // of the input.
          while (content != null) {
            content.WriteTo(output);
            content = cprovider.ReadFrom(input);
          }
        }
        finally {
          // Both streams are closed and disposed even when reading or writing throws.
          if (input != null) {
            input.Close();
            input.Dispose();
          }

          if (output != null) {
            output.Close();
            output.Dispose();
          }
        }
      }
    }

    /// <summary>
    /// Writes all data and configuration files to a local folder.
    /// </summary>
    /// <param name="targetDir">The URI of the target folder.</param>
    /// <param name="includeConfigs">
    /// A value indicating whether configurations should be written as well,
    /// <c>true</c> to write configurations, <c>false</c> otherwise.</param>
    public void WriteAll(Uri targetDir, bool includeConfigs) {
      // Shortcut that writes to an existing local folder without a storage accessor, with default
      // file naming and no erasing.
      this.WriteAll(targetDir, includeConfigs, false, false, false, false);
    }

    /// <summary>
    /// Writes all data and configuration files to a local folder.
    /// </summary>
    /// <param name="targetDir">The URI of the target folder.</param>
    /// <param name="includeConfigs">
    /// A value indicating whether configurations should be written as well,
    /// <c>true</c> to write configurations, <c>false</c> otherwise.</param>
    /// <param name="repositoryOnly">
    /// A value indicating whether only the repository measurement config file should be stored,
    /// <c>true</c> to save only the repository config, <c>false</c> otherwise</param>
    public void WriteAll(Uri targetDir, bool includeConfigs, bool repositoryOnly) {
      // Like the two-argument form, but can limit the configuration output to the repository copy
      // of the measurement config.
      this.WriteAll(targetDir, includeConfigs, repositoryOnly, false, false, false);
    }

    /// <summary>
    /// Writes all data and configuration files to a local folder.
    /// </summary>
    /// <param name="targetDir">The URI of the target folder.</param>
    /// <param name="includeConfigs">
    /// A value indicating whether configurations should be written as well,
    /// <c>true</c> to write configurations, <c>false</c> otherwise.</param>
    /// <param name="repositoryOnly">
    /// A value indicating whether only the repository measurement config file should be stored,
    /// <c>true</c> to save only the repository config, <c>false</c> otherwise</param>
    /// <param name="secOrder">
    /// A value indicating whether the sequence number should be stored as section of the file name instead
    /// of part of the full file name, <c>true</c> to use separate section, <c>false</c> otherwise
    /// </param>
    public void WriteAll(Uri targetDir, bool includeConfigs, bool repositoryOnly, bool useSA, bool secOrder, bool eraseAfterRead) {
      // With useSA set, targetDir is handed to StorageAccessor.CreateStorageAccessor; otherwise it
      // must be a file URI naming an existing directory.
      if (targetDir == null) {
        throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod());
      } else if (this.card == null) {
        throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionCard);
      } else {

        if (!useSA) {
          if ((targetDir.Scheme != Uri.UriSchemeFile) || !Directory.Exists(targetDir.LocalPath)) {
            throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod());
          }
        }

        string path = string.Empty;
        string tempDir = string.Empty;
        IStorageAccessor storage = null;
        if (useSA) {
          // A null accessor means the target is not supported, which is reported as an argument
          // error.
          storage = StorageAccessor.CreateStorageAccessor(targetDir);
          if (storage == null) {
            throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod());
          }
          storage.Prepare(this.LoggerSerNo);
          // Files bound for the storage accessor are first built under a fresh random folder in
          // the system temp path and then transferred one by one.
          tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
          Directory.CreateDirectory(tempDir);
        } else {
          // For local output path holds the target folder and storage stays null; the helper
          // methods test storage for null to decide between the two modes.
          path = targetDir.LocalPath;
        }

        if (includeConfigs) {
          // Configurations are written before the data, and data writing clears the cached log
          // properties when it ends.
          this.WriteConfigurations(path, repositoryOnly, storage, tempDir);
        }

        this.WriteData(path, secOrder, storage, tempDir);

        // The card streams are cleared only after all data has been written without an exception,
        // so a failed copy leaves the card unchanged.
        if (eraseAfterRead) {
          string dataPath;
          // Each of the 32 groups has a data stream and a second stream named with the pre format;
          // both are cleared, followed by the history and log streams.
          for (int i = 0; i < NumberOfGroups; i++) {
            dataPath = DataStorage.ResData.Fragment
            + string.Format(CultureInfo.InvariantCulture, DataStorage.ResData.FormatDat, i);
            this.container.ClearStream(dataPath);
            dataPath = DataStorage.ResData.Fragment
            + string.Format(CultureInfo.InvariantCulture, DataStorage.ResData.FormatPre, i);
            this.container.ClearStream(dataPath);
          }
          dataPath = DataStorage.ResData.Fragment
            + DataStorage.ResData.Hist;
          this.container.ClearStream(dataPath);
          dataPath = DataStorage.ResData.Fragment
            + DataStorage.ResData.Log;
          this.container.ClearStream(dataPath);
        }

        // The accessor is disposed before the temporary folder is deleted, and the folder is
        // deleted recursively together with anything left in it.
        if (storage != null) {
          storage.Dispose();
          storage = null;
        }

        if (useSA) {
          Directory.Delete(tempDir, true);
        }
      }
    }

    #endregion //Methods (public)

    #region Methods (protected virtual)

    /// <summary>
    /// Disposes an instance of the <see cref="CardAccessor" /> class
    /// </summary>
    /// <param name="disposing">
    /// Determines whether <see cref="Dispose()" /> has initially been called
    /// </param>
    protected virtual void Dispose(bool disposing) {
      // The disposed flag makes repeated calls harmless; the container is closed before it is
      // disposed and then dropped.
      if (!this.disposed) {
        if (this.container != null) {
          this.container.Close();
          this.container.Dispose();
          this.container = null;
        }

        this.disposed = true;
      }
    }

    #endregion //Methods (protected virtual)

    #region Methods (private static)

    private static Uri CreateTargetFileUri(string filePath, string fragment) {
      string host = string.Empty;
      int start = 0;
      if (filePath.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase)) {
        start = filePath.IndexOf("\\", 2, StringComparison.OrdinalIgnoreCase);
        host += filePath.Substring(2, start - 2);
      }
      filePath = filePath.Replace('\\', '/');
      return new Uri(DataStorage.ResData.VelmerixSchemeSpace + Uri.UriSchemeFile + Uri.SchemeDelimiter + host + '/' + filePath.Substring(start)
        + DataStorage.ResData.Query + DataStorage.ResData.UcfsModeWrite + ResLoggerConfig.Fragment + fragment);
    }

    /// <summary>
    /// Returns true when the folder already exists or was created, and false for I/O, access or
    /// argument errors instead of throwing; callers then skip their output without any error.
    /// </summary>
    private static bool CreateDir(string path) {
      var success = true;

      if (!Directory.Exists(path)) {
        try {
          Directory.CreateDirectory(path);
        }
        catch (IOException) {
          success = false;
        }
        catch (UnauthorizedAccessException) {
          success = false;
        }
        catch (ArgumentException) {
          success = false;
        }
      }

      return success;
    }

    /// <summary>
    /// Sums the lengths of the 32 group data streams, the history stream and the log stream, each
    /// opened in read mode and closed right away. The pre streams that WriteAll also clears are not
    /// counted.
    /// </summary>
    private static long DetermineStreamSize(IUcfsContainer container) {
      long result = 0;
      string dataPath;
      IUcfsStream stream = null;
      for (int i = 0; i < NumberOfGroups; i++) {
        dataPath = DataStorage.ResData.Query + DataStorage.ResData.UcfsModeRead +
          DataStorage.ResData.Fragment + string.Format(CultureInfo.InvariantCulture, DataStorage.ResData.FormatDat, i);
        stream = container.OpenStream(dataPath);
        result += stream.Length;
        stream.Close();
        stream.Dispose();
      }
      dataPath = DataStorage.ResData.Query + DataStorage.ResData.UcfsModeRead + DataStorage.ResData.Fragment + DataStorage.ResData.Hist;
      stream = container.OpenStream(dataPath);
      result += stream.Length;
      stream.Close();
      stream.Dispose();
      dataPath = DataStorage.ResData.Query + DataStorage.ResData.UcfsModeRead + DataStorage.ResData.Fragment + DataStorage.ResData.Log;
      stream = container.OpenStream(dataPath);
      result += stream.Length;
      stream.Close();
      stream.Dispose();
      return result;
    }

    #endregion //Methods (private static)

    #region Methods (private)

    /// <summary>
    /// Resets only capacity, used space and serial number; container, factory, card and properties
    /// are not touched here.
    /// </summary>
    private void Init() {
      this.capacity = 0;
      this.serNo = ResStorage.DefaultLoggerSerNo;
      this.used = 0;
    }

    /// <summary>
    /// Writes the log stream first and then groups 0 to 31. The order matters because WriteLog
    /// loads the transaction time and start counter that WriteToRawDir reads when it finishes each
    /// stream.
    /// </summary>
    private void WriteData(string path, bool secOrder, IStorageAccessor storage, string tempDir) {
      var loggerSerDir = this.GetLoggerSerDir();
      var dataDir = string.Empty;

      if (storage == null) {
        // Locally the layout is path/serial-folder/data-folder; if either folder cannot be created
        // the data is skipped without an error.
        var rootDir = path + Path.DirectorySeparatorChar + loggerSerDir;
        if (!CreateDir(rootDir)) {
          return;
        }

        dataDir = rootDir + Path.DirectorySeparatorChar + ResStorage.DataDir;
        if (!CreateDir(dataDir)) {
          return;
        }
        dataDir += Path.DirectorySeparatorChar;
      } else {
        // For a storage accessor the folder is a relative path with forward slashes, and the
        // accessor resolves it.
        dataDir = loggerSerDir + ResStorage.DataDirF + '/';
      }

      this.WriteLog(dataDir, secOrder, storage, tempDir);
      for (var i = 0; i < NumberOfGroups; i++) {
        this.WriteData(dataDir, i, secOrder, storage, tempDir);
      }

      // The cached log values are cleared so they cannot carry over into a later WriteAll.
      this.taTimeProp = null;
      this.taTimeScProp = null;
    }

    /// <summary>
    /// Copies one group's data stream when it is not empty. The stream number written into each
    /// file is 8 + 2·group, so group 0 gets 8 and group 31 gets 70.
    /// </summary>
    private void WriteData(string dataDir, int group, bool secOrder, IStorageAccessor storage, string tempDir) {
      var datFile = string.Format(CultureInfo.InvariantCulture, ResLoggerConfig.DatFormat, group);
      var datFileUri = new Uri(ResLoggerConfig.Fragment + datFile, UriKind.Relative);
      // Resolving against the card URI gives the read-mode query plus the group's fragment, which
      // together address the stream in the container.
      datFileUri = new Uri(this.card, datFileUri);

      var datStream = this.container.OpenStream(datFileUri.Query + datFileUri.Fragment);
      if (datStream.Length > 0) {
        // Note that the cluster number depends on MAXFILESIZECLUST and MAXFILESIZECLUST_REM
        this.WriteToRawDir(dataDir, 8 + (group * 2), group, datStream, ResStorage.DatFileFormatStartCnt, secOrder ? ResStorage.DatFileFormatSecOrder : ResStorage.DatFileFormat, storage, tempDir);
      }
    }

    /// <summary>
    /// Reads the transaction time and start counter from the log stream's properties and supplies
    /// defaults when they are missing. The log is then copied as stream number 7, always with group
    /// 0.
    /// </summary>
    private void WriteLog(string dataDir, bool secOrder, IStorageAccessor storage, string tempDir) {
      var logFile = ResLoggerConfig.Log;
      var logFileUri = new Uri(ResLoggerConfig.Fragment + logFile, UriKind.Relative);
      logFileUri = new Uri(this.card, logFileUri);

      var logStream = this.container.OpenStream(logFileUri.Query + logFileUri.Fragment);
      this.taTimeProp = logStream.GetProperty(IUcfsProperty.KeyTransactionTime) as IUcfsTimeStampProperty;
      this.taTimeScProp = logStream.GetProperty(IUcfsProperty.KeyStartCounter) as IUcfsWordProperty;

      var provider = this.factory.GetContentProvider(ResLoggerConfig.MeasurementConfig);
      if (this.taTimeProp == null) {
        this.taTimeProp = provider.CreateTimeStampProperty();
        this.taTimeProp.Key = IUcfsProperty.KeyTransactionTime;
        this.taTimeProp.Value = 0;
      }

      // A missing or too small transaction time is replaced by the current UTC time as the tick
      // count since 1970 divided by 10.
      if (this.taTimeProp.Value < 946681200) {
        taTimeProp.Value = DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1)).Ticks / 10;
      } // end if

      if (this.taTimeScProp == null) {
        this.taTimeScProp = provider.CreateWordProperty();
        this.taTimeScProp.Key = IUcfsProperty.KeyStartCounter;
        this.taTimeScProp.Value = 0;
      }

      // A zero start counter, including the default created just above, is replaced by 1000000.
      if (this.taTimeScProp.Value == 0) {
        this.taTimeScProp.Value = 1000000;
      } // end if

      if (logStream.Length > 0) {
        // Note that the cluster number depends on MAXFILESIZECLUST and MAXFILESIZECLUST_REM
        this.WriteToRawDir(dataDir, 7, 0, logStream, ResStorage.LogFormatStartCnt, secOrder ? ResStorage.LogFormatSecOrder : ResStorage.LogFormat, storage, tempDir);
      }
    }

    /// <summary>
    /// Writes the stream content to the local FS sorted into raw folders.
    /// </summary>
    private void WriteToRawDir(string dataDir, int streamNr, int group, IUcfsStream source,
      string fileNameTpl, string fileNameTplNoSCnt, IStorageAccessor storage, string tempDir) {
      // Splits a source stream into output files. Each 4096-byte read counts as one cluster. A new
      // file begins when the cluster limit is reached or when the start counter at offset 0 of the
      // next package differs from the current one. The source stream is closed and disposed here,
      // so callers must not use it afterwards.
      IUcfsStream output = null;
      try {
        var transfer = storage != null;
        // Local output and local accessors allow 2560 clusters per file; remote accessors allow
        // 128.
        var maximum = (storage == null || storage.IsLocal) ? MAXFILESIZECLUST : MAXFILESIZECLUST_REM;

        var buffer = new byte[4096];

        var seqNo = 1;
        uint sc = 0;

        // Sequence numbers continue from the source's own sequence property when it has one,
        // otherwise they start at 1.
        var seqNoProp = source.GetProperty(IUcfsProperty.KeySequence) as IUcfsWordProperty;
        if (seqNoProp != null) {
          seqNo = seqNoProp.Value;
        }

        // The first package sets the starting start counter. When the first read returns 0, the
        // outer loop runs once with nothing to do and no file is written.
        var read = source.Read(buffer, 0, buffer.Length);
        if (read != 0) {
          sc = BitConverter.ToUInt32(buffer, CardAccessor.OffsetStartCount);
        }

        do {
          if (read > 0) {
            var numClusters = maximum;
            var fileSeqNo = seqNo;

            // The package time is multiplied by 10 to get TimeSpan ticks and added to the Unix
            // epoch; it supplies the date and time parts of the file name.
            var time = BitConverter.ToInt64(buffer, CardAccessor.OffsetClusterTime);
            var dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dateTime = dateTime.Add(new TimeSpan(time * 10));

            var startSc = sc;
            // A zero start counter selects the template without a counter field.
            var fileName = dataDir + (sc > 0 ? fileNameTpl : fileNameTplNoSCnt);
            // This and the property lookups below expect the serial number, VIN and four
            // measurement-config entries built by ExtractProperties; a missing key throws.
            var serNoProp = properties[IUcfsProperty.KeySerialNumber] as IUcfsStringProperty;
            fileName = string.Format(
              CultureInfo.InvariantCulture,
              fileName,
              SerialNumber.GetFileSerNo(serNoProp.Value),
              dateTime.Year,
              dateTime.Month,
              dateTime.Day,
              dateTime.Hour,
              dateTime.Minute,
              dateTime.Second,
              time % 1000000,
              group + 1,
              fileSeqNo,
              sc);
            // With a storage accessor each file is written under a random temporary name and
            // transferred under its final name once it is closed.
            var targetFile = transfer ? Path.Combine(tempDir, Path.GetRandomFileName()) : fileName;
            output = this.factory.OpenStream(
              CardAccessor.CreateTargetFileUri(targetFile, DataStorage.ResData.Log),
              this.mustEncr,
              this.getKey);

            var provider = this.factory.GetContentProvider(
              ResLoggerConfig.MeasurementConfig);

            var mcfg = ResLoggerConfig.MeasurementConfig + ".";
            output.SetProperty(properties[IUcfsProperty.KeySerialNumber]);
            output.SetProperty(properties[mcfg + IUcfsProperty.KeyDeviceType]);
            output.SetProperty(properties[mcfg + IUcfsProperty.KeyUuid]);
            output.SetProperty(properties[mcfg + IUcfsProperty.KeyVersion]);
            output.SetProperty(properties[mcfg + IUcfsProperty.KeyMinVersion]);
            output.SetProperty(properties[IUcfsProperty.KeyVin]);
            IUcfsWordProperty word = provider.CreateWordProperty();
            word.Key = IUcfsProperty.KeyStream;
            word.Value = streamNr;
            output.SetProperty(word);
            word = provider.CreateWordProperty();
            word.Key = IUcfsProperty.KeySequence;
            word.Value = fileSeqNo;
            output.SetProperty(word);

            // seqNo counts clusters, so the next file's sequence number is this file's number plus
            // the clusters it holds. With seqNo 1, a limit of 128 and 300 clusters sharing one
            // start counter, three files are written with sequence 1, 129 and 257, holding 128,
            // 128 and 44 clusters.
            do {
              output.Write(buffer, 0, read);
              numClusters--;
              seqNo++;

              read = source.Read(buffer, 0, buffer.Length);
              if (read != 0) {
                var tmp = BitConverter.ToUInt32(buffer, CardAccessor.OffsetStartCount);
                // A changed start counter ends the current file; the package just read stays in
                // the buffer and opens the next file with the new counter.
                if (tmp != sc) {
                  sc = tmp;
                  break;
                }
              }
            } while ((read > 0) && (numClusters > 0));

            var ttprop = provider.CreateTimeStampProperty();
            ttprop.Key = IUcfsProperty.KeyTransactionTime;
            ttprop.Value = time;
            var tsprop = provider.CreateWordProperty();
            tsprop.Key = IUcfsProperty.KeyStartCounter;
            tsprop.Value = (int)startSc;
            // The file that ends the stream takes the log's transaction time, and its start
            // counter is raised to at least the log's start counter.
            if (read == 0) {
              ttprop.Value = this.taTimeProp.Value;
              if (tsprop.Value < this.taTimeScProp.Value) {
                tsprop.Value = this.taTimeScProp.Value;
              }
            }
            output.SetProperty(ttprop);
            output.SetProperty(tsprop);
            var bprop = provider.CreateBoolProperty();
            bprop.Key = IUcfsProperty.KeyEndOfData;
            // The end-of-data and transaction-complete flags are true only on the last file of the
            // stream.
            bprop.Value = read == 0;
            output.SetProperty(bprop);
            bprop = provider.CreateBoolProperty();
            bprop.Key = IUcfsProperty.KeyTransactionComplete;
            bprop.Value = (read == 0);
            output.SetProperty(bprop);

            output.Close();
            output.Dispose();
            output = null;
            // The output is closed before the transfer so that the temporary file is complete when
            // the accessor reads it.
            if (transfer) {
              CardAccessor.TransferTemp(targetFile, storage, fileName);
            }
          }
        } while (read != 0);
      }
      finally {
        if (source != null) {
          source.Close();
          source.Dispose();
        }

        if (output != null) {
          output.Close();
          output.Dispose();
        }
      }
    }

    /// <summary>
    /// Hands one temporary file to the accessor under its final name. A false result becomes an
    /// InvalidOperation exception, and the temporary file is deleted in either case.
    /// </summary>
    private static void TransferTemp(string tempFile, IStorageAccessor storage, string finalFile) {
      Stream tmp = new FileStream(tempFile, FileMode.Open, FileAccess.Read);
      try {
        if (!storage.Transfer(tmp, finalFile)) {
          throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionLocation);
        }
      }
      finally {
        tmp.Dispose();
        File.Delete(tempFile);
      }
    }

    /// <summary>
    /// Writes the repository copy of the measurement config when a UUID is known. Unless
    /// repositoryOnly is set, it also writes the transport config, the firmware and the measurement
    /// config into the logger's config folder.
    /// </summary>
    private void WriteConfigurations(string dir, bool repositoryOnly, IStorageAccessor storage, string tempDir) {
      var loggerSerDir = this.GetLoggerSerDir();
      var repositoryConfigDir = string.Empty;
      var uuidProperty = ResLoggerConfig.MeasurementConfig + "."
      + IUcfsProperty.KeyUuid;

      if (this.properties.ContainsKey(uuidProperty)) {
        var uuid = (this.properties[uuidProperty] as IUcfsStringProperty).Value;
        // The repository file name is the prefix, the upper-case UUID and the extension.
        repositoryConfigDir = ResStorage.CfgPrefix + uuid.ToUpper(CultureInfo.InvariantCulture) + ResStorage.VelmerixExtesion;
      }

      var configDir = string.Empty;

      var transfer = storage != null;

      if (!transfer) {
        var rootDir = string.Empty;
        rootDir = dir + Path.DirectorySeparatorChar + loggerSerDir;
        if (!string.IsNullOrEmpty(repositoryConfigDir)) {
          // The repository folder is created before the logger folders; if that fails only the
          // repository copy is skipped.
          if (CreateDir(dir + Path.DirectorySeparatorChar + ResStorage.Repository)) {
            repositoryConfigDir = dir + Path.DirectorySeparatorChar + ResStorage.Repository + Path.DirectorySeparatorChar + repositoryConfigDir;
          } else {
            repositoryConfigDir = string.Empty;
          }
        }

        // Failing to create the logger or config folder stops here, after the repository path has
        // been worked out but before anything is written.
        if (!CreateDir(rootDir)) {
          return;
        }

        configDir = rootDir + Path.DirectorySeparatorChar + ResStorage.ConfigDir;
        if (!CreateDir(configDir)) {
          return;
        }
        configDir += Path.DirectorySeparatorChar;
      } else {
        configDir = loggerSerDir + ResStorage.ConfigDirF + '/';
        if (!string.IsNullOrEmpty(repositoryConfigDir)) {
          repositoryConfigDir = ResStorage.RepositoryF + '/' + repositoryConfigDir;
        }
      }

      if (!string.IsNullOrEmpty(repositoryConfigDir)) {
        string targetFile = transfer ? Path.Combine(tempDir, Path.GetRandomFileName()) : repositoryConfigDir;
        this.WriteMeasurement(targetFile);
        if (transfer) {
          CardAccessor.TransferTemp(targetFile, storage, repositoryConfigDir);
        }
      }

      if (!repositoryOnly) {
        var txffg = new Uri(ResLoggerConfig.Fragment + ResLoggerConfig.TransportConfig, UriKind.Relative);
        var texsrc = new Uri(this.card, txffg);
        var txftgt = transfer ? Path.Combine(tempDir, Path.GetRandomFileName()) : configDir + ResStorage.TransportConfigFile;
        // Transport config and firmware are copied byte for byte with no content provider or added
        // properties.
        this.Write(texsrc, txftgt);
        if (transfer) {
          CardAccessor.TransferTemp(txftgt, storage, configDir + ResStorage.TransportConfigFile);
        }

        txffg = new Uri(ResLoggerConfig.Fragment + ResLoggerConfig.Firmware, UriKind.Relative);
        texsrc = new Uri(this.card, txffg);
        txftgt = transfer ? Path.Combine(tempDir, Path.GetRandomFileName()) : configDir + ResStorage.FirmwareFile;
        this.Write(texsrc, txftgt);
        if (transfer) {
          CardAccessor.TransferTemp(txftgt, storage, configDir + ResStorage.FirmwareFile);
        }

        var file = configDir + ResStorage.MeasurementConfigFile;
        var fileTgt = transfer ? Path.Combine(tempDir, Path.GetRandomFileName()) : file;
        // The measurement config is written a second time, inside the logger's config folder,
        // through the same routine as the repository copy.
        this.WriteMeasurement(fileTgt);
        if (transfer) {
          CardAccessor.TransferTemp(fileTgt, storage, file);
        }
      }
    }

    /// <summary>
    /// Names the per-logger folder after the serial number from the transport config, or formats
    /// the folder template with 0 when no serial number was read.
    /// </summary>
    private string GetLoggerSerDir() {
      var loggerSerDir = string.Empty;

      if (this.properties.ContainsKey(IUcfsProperty.KeySerialNumber)) {
        loggerSerDir = SerialNumber.GetFileSerNo((properties[IUcfsProperty.KeySerialNumber] as IUcfsStringProperty).Value);
      } else {
        loggerSerDir = string.Format(
          CultureInfo.InvariantCulture,
          ResStorage.LoggerDirFormat,
          0);
      }
      return loggerSerDir;
    }

    /// <summary>
    /// Reads the measurement config records using the instance's encryption settings and writes
    /// them to a new file opened with encryption off and no key callback. Device type, UUID and
    /// both version properties from the measurement config are set on the new file first.
    /// </summary>
    private void WriteMeasurement(string targetFile) {
      var mfgs = new Uri(ResLoggerConfig.Fragment + ResLoggerConfig.MeasurementConfig, UriKind.Relative);
      mfgs = new Uri(this.card, mfgs);
      IUcfsStream input = null;
      IUcfsStream output = null;

      try {
        input = this.container.OpenStream(mfgs.Query + mfgs.Fragment);
        var provider = this.factory.GetContentProvider(ResLoggerConfig.MeasurementConfig, this.mustEncr, this.getKey);
        var content = provider.ReadFrom(input);
        var target = CardAccessor.CreateTargetFileUri(targetFile, ResLoggerConfig.MeasurementConfig);

        output = this.factory.OpenStream(target, false, null);

        var pfx = ResLoggerConfig.MeasurementConfig + ".";
        output.SetProperty(this.properties[pfx + IUcfsProperty.KeyDeviceType]);
        output.SetProperty(this.properties[pfx + IUcfsProperty.KeyUuid]);
        output.SetProperty(this.properties[pfx + IUcfsProperty.KeyVersion]);
        output.SetProperty(this.properties[pfx + IUcfsProperty.KeyMinVersion]);
        while (content != null) {
          content.WriteTo(output);
          content = provider.ReadFrom(input);
        }
      }
      finally {
        if (input != null) {
          input.Close();
          input.Dispose();
        }
        if (output != null) {
          output.Close();
          output.Dispose();
        }
      }
    }

    /// <summary>
    /// Raw copy in 4096-byte blocks; the last pass writes zero bytes and ends the loop. The target
    /// file is created or overwritten.
    /// </summary>
    private void Write(Uri source, string targetFile) {
      var input = this.container.OpenStream(source.Query + source.Fragment);
      FileStream fStream = null;
      try {
        fStream = File.Open(targetFile, FileMode.Create, FileAccess.Write);

        var buffer = new byte[4096];
        var count = 0;

        do {
          count = input.Read(buffer, 0, buffer.Length);
          fStream.Write(buffer, 0, count);
        } while (count > 0);
      }
      finally {
        if (input != null) {
          input.Close();
          input.Dispose();
        }
        if (fStream != null) {
          fStream.Close();
          fStream.Dispose();
        }
      }
    }

    /// <summary>
    /// Stamps every extracted property, from both configuration files, onto the output stream.
    /// </summary>
    private void SetProperties(IUcfsStream output) {
      foreach (var prop in this.properties.Values) {
        output.SetProperty(prop);
      }
    }

    #endregion Methods (private)

    #region Methods (private, properties' retrieval)

    /// <summary>
    /// Merges the measurement config properties with the transport config properties. The
    /// measurement keys carry the measurement prefix and the transport keys carry their own prefix
    /// or stand alone, so the two sets do not collide in Add.
    /// </summary>
    private Dictionary<string, IUcfsProperty> ExtractProperties() {
      var props = new Dictionary<string, IUcfsProperty>();

      // 1) Retrieve the properties/configs from the measurement config file.
      Dictionary<string, IUcfsProperty> mfgProps = this.ExtractFromMeasurment();
      if (mfgProps != null) {
        foreach (var key in mfgProps.Keys) {
          props.Add(key, mfgProps[key]);
        }
      }

      // 2) Retrieve the properties/configs from the transport config file.
      mfgProps = this.ExtractFromTransport();
      if (mfgProps != null) {
        foreach (var key in mfgProps.Keys) {
          props.Add(key, mfgProps[key]);
        }
      }

      return props;
    }

    /// <summary>
    /// Tries the legacy transport config first. If it gives a configuration, the loop stops there.
    /// If it gives nothing or throws, the finally block sets attempt2 and the loop reads the
    /// extended config once, which ends the loop whatever the outcome. Any exception in the
    /// extended attempt leaves the dictionary empty.
    /// </summary>
    private Dictionary<string, IUcfsProperty> ExtractFromTransport() {
      var props = new Dictionary<string, IUcfsProperty>();
      var attempt2 = false;
      // While we intend to move to _EX we still need the "legacy" behaviour for several reasons (as for CPPTOOLS-1506).
      while (true) {
        var txffg = attempt2 ? ResLoggerConfig.Fragment + ResLoggerConfig.TransportConfigEx : ResLoggerConfig.Fragment + ResLoggerConfig.TransportConfig;
        var texsrc = new Uri(this.card, txffg);

        if (attempt2) {
          // try as new!
          using (var input = this.container.OpenStream(texsrc.Query + texsrc.Fragment)) {
            try {
              var provider = this.factory.GetContentProvider(ResLoggerConfig.TransportConfigEx, false, this.getKey);
              var content = provider.ReadFrom(input) as ITCfgGenericConfiguration;
              if (content != null) {
                props = this.ExtractProperties(content);
                this.LoggerSerNo = content.SerialNumber;
              }
              break;
            }
            catch {
              break;
            }
          }
        } else {
          // try as legacy!
          using (var input = this.container.OpenStream(texsrc.Query + texsrc.Fragment)) {
            try {
              var provider = this.factory.GetContentProvider(ResLoggerConfig.TransportConfig, false, this.getKey);
              var content = provider.ReadFrom(input) as ITCfgConfiguration;
              if (content != null) {
                props = this.ExtractProperties(content);
                this.LoggerSerNo = content.SerialNumber;
                // The finally block still runs and sets attempt2, but break has already left the
                // loop, so the extended config is not read.
                break; // older tools didn't get to see TC_CfgEx nor did they deal with the updated TransportConfig.EchoMessageEnabled, thus, lets not try yet again!
              }
              continue;
            }
            catch {
              continue;
            }
            finally {
              attempt2 = true;
            }
          }
        }
      }

      return props;
    }

    /// <summary>
    /// Returns null, not an empty dictionary, when the stream holds no master record;
    /// ExtractProperties tolerates that.
    /// </summary>
    private Dictionary<string, IUcfsProperty> ExtractFromMeasurment() {
      var props = null as Dictionary<string, IUcfsProperty>;
      var mfgffg = ResLoggerConfig.Fragment + ResLoggerConfig.MeasurementConfig;
      var mfgsrc = new Uri(this.card, mfgffg);
      using (var input = this.container.OpenStream(mfgsrc.Query + mfgsrc.Fragment)) {
        var content = this.factory.GetContentProvider(ResLoggerConfig.MeasurementConfig)
          .ReadFrom(input);

        if (content != null) {
          var master = content as IRec09MasterRecord;
          if (master != null) {
            props = this.ExtractProperties(master);
          }
        }
        input.Close();
      }

      return props;
    }

    /// <summary>
    /// Builds device type, UUID and two version properties, each keyed with the measurement config
    /// prefix and a dot. Both versions are fixed at 0x100. An ArgumentException, for example from a
    /// duplicate key, is swallowed and the entries added so far are returned.
    /// </summary>
    private Dictionary<string, IUcfsProperty> ExtractProperties(IRec09MasterRecord master) {
      var props = new Dictionary<string, IUcfsProperty>();
      try {
        var mprovider = this.factory.GetContentProvider(ResLoggerConfig.MeasurementConfig) as IRec09ContentProvider;
        if (mprovider != null) {
          IUcfsWordProperty word = mprovider.CreateWordProperty();
          word.Key = IUcfsProperty.KeyDeviceType;
          word.Value = (int)master.DeviceType;
          props.Add(ResLoggerConfig.MeasurementConfig + "." + word.Key, word);

          IUcfsStringProperty prop = mprovider.CreateStringProperty();
          prop.Key = IUcfsProperty.KeyUuid;
          prop.Value = master.Uuid.ToString();
          props.Add(ResLoggerConfig.MeasurementConfig + "." + prop.Key, prop);

          word = mprovider.CreateWordProperty();
          word.Key = IUcfsProperty.KeyVersion;
          word.Value = 0x100;
          props.Add(ResLoggerConfig.MeasurementConfig + "." + word.Key, word);

          word = mprovider.CreateWordProperty();
          word.Key = IUcfsProperty.KeyMinVersion;
          word.Value = 0x100;
          props.Add(ResLoggerConfig.MeasurementConfig + "." + word.Key, word);
        }
      }
      catch (ArgumentException) {
      }

      return props;
    }

    /// <summary>
    /// Builds the same four prefixed entries from the legacy transport config, then VIN and serial
    /// number under unprefixed keys. WriteToRawDir and GetLoggerSerDir look these two up without a
    /// prefix.
    /// </summary>
    private Dictionary<string, IUcfsProperty> ExtractProperties(ITCfgConfiguration config) {
      var props = new Dictionary<string, IUcfsProperty>();
      try {
        var provider = this.factory.GetContentProvider(ResLoggerConfig.TransportConfig) as ITCfgContentProvider;
        if (provider != null) {
          IUcfsWordProperty word = provider.CreateWordProperty();
          word.Key = IUcfsProperty.KeyDeviceType;
          word.Value = config.DeviceType;
          props.Add(ResLoggerConfig.TransportConfig + "." + word.Key, word);

          IUcfsStringProperty prop = provider.CreateStringProperty();
          prop.Key = IUcfsProperty.KeyUuid;
          prop.Value = config.Uuid.ToString();
          props.Add(ResLoggerConfig.TransportConfig + "." + prop.Key, prop);

          word = provider.CreateWordProperty();
          word.Key = IUcfsProperty.KeyVersion;
          word.Value = 0x100;
          props.Add(ResLoggerConfig.TransportConfig + "." + word.Key, word);

          word = provider.CreateWordProperty();
          word.Key = IUcfsProperty.KeyMinVersion;
          word.Value = 0x100;
          props.Add(ResLoggerConfig.TransportConfig + "." + word.Key, word);

          prop = provider.CreateStringProperty();
          prop.Key = IUcfsProperty.KeyVin;
          prop.Value = config.Vin;
          props.Add(prop.Key, prop);

          prop = provider.CreateStringProperty();
          prop.Key = IUcfsProperty.KeySerialNumber;
          prop.Value = config.SerialNumber;
          props.Add(prop.Key, prop);
        }
      }
      catch (ArgumentException) {
      }

      return props;
    }

    /// <summary>
    /// Same as the legacy form but prefixed with the extended transport config name. VIN and serial
    /// number are again stored under plain keys.
    /// </summary>
    private Dictionary<string, IUcfsProperty> ExtractProperties(ITCfgGenericConfiguration config) {
      var props = new Dictionary<string, IUcfsProperty>();
      try {
        var provider = this.factory.GetContentProvider(ResLoggerConfig.TransportConfigEx) as ITCfgGenericContentProvider;
        if (provider != null) {
          IUcfsWordProperty word = provider.CreateWordProperty();
          word.Key = IUcfsProperty.KeyDeviceType;
          word.Value = config.DeviceType;
          props.Add(ResLoggerConfig.TransportConfigEx + "." + word.Key, word);

          IUcfsStringProperty prop = provider.CreateStringProperty();
          prop.Key = IUcfsProperty.KeyUuid;
          prop.Value = config.Uuid.ToString();
          props.Add(ResLoggerConfig.TransportConfigEx + "." + prop.Key, prop);

          word = provider.CreateWordProperty();
          word.Key = IUcfsProperty.KeyVersion;
          word.Value = 0x100;
          props.Add(ResLoggerConfig.TransportConfigEx + "." + word.Key, word);

          word = provider.CreateWordProperty();
          word.Key = IUcfsProperty.KeyMinVersion;
          word.Value = 0x100;
          props.Add(ResLoggerConfig.TransportConfigEx + "." + word.Key, word);

          prop = provider.CreateStringProperty();
          prop.Key = IUcfsProperty.KeyVin;
          prop.Value = config.Vin;
          props.Add(prop.Key, prop);

          prop = provider.CreateStringProperty();
          prop.Key = IUcfsProperty.KeySerialNumber;
          prop.Value = config.SerialNumber;
          props.Add(prop.Key, prop);
        }
      }
      catch (ArgumentException) {
      }

      return props;
    }

    #endregion

    /// <summary>
    /// Callback used by the vector constructor to get key data for a serial number; defGetKey turns
    /// a null result into a tuple of zero and two null arrays.
    /// </summary>
    public delegate Tuple<int, byte[], byte[]> RequestKeyVector(string serNo);
  }
}
