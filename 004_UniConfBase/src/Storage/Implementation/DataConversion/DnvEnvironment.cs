namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataConversion
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Settings of the DnVision environment a <see cref="DE.Velmerix.UniConf.Base.Model.Conversion"/> runs in
  /// (directories, service, users, workspace cleaning, devices).
  /// </summary>
  public class DnvEnvironment
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DnvEnvironment"/> class: empty texts, UTC as log time zone, no devices.
    /// </summary>
    public DnvEnvironment()
    {
      // Numeric settings are not set here and start at 0, which their descriptions read as none or
      // off; CurrentConfig starts as Guid.Empty and both flags as false. Texts start empty rather
      // than null, so readers can use them without null checks.
      DirConfiguration = string.Empty;
      DirLogfiles = string.Empty;
      DirWorkplace = string.Empty;
      FileProcessCfg = string.Empty;
      FileRemoteDnv = string.Empty;
      PrimaryUser = string.Empty;
      GuestUser = string.Empty;
      ServiceName = string.Empty;
      ServiceDisplayName = string.Empty;
      ServiceDescription = string.Empty;
      ServiceHost = string.Empty;
      // Logger times are taken as UTC until another time zone is set.
      LogTimeZone = TimeZoneInfo.Utc;
      // DeviceList has no setter: it is filled in place and is never null after construction.
      DeviceList = new List<string>();
    }

    /// <summary>Gets or sets the DnVision type.</summary>
    public int DnvType { get; set; }

    /// <summary>Gets or sets the configuration directory.</summary>
    public string DirConfiguration { get; set; }

    /// <summary>Gets or sets the log file directory.</summary>
    public string DirLogfiles { get; set; }

    /// <summary>Gets or sets the workplace directory.</summary>
    public string DirWorkplace { get; set; }

    /// <summary>Gets or sets the process configuration file.</summary>
    public string FileProcessCfg { get; set; }

    /// <summary>Gets or sets the target (server) configuration file name.</summary>
    public string FileRemoteDnv { get; set; }

    /// <summary>Gets or sets the primary user.</summary>
    public string PrimaryUser { get; set; }

    /// <summary>Gets or sets the guest user.</summary>
    public string GuestUser { get; set; }

    /// <summary>Gets or sets the service name.</summary>
    public string ServiceName { get; set; }

    /// <summary>Gets or sets the service display name.</summary>
    public string ServiceDisplayName { get; set; }

    /// <summary>Gets or sets the service description.</summary>
    public string ServiceDescription { get; set; }

    /// <summary>Gets or sets the service host.</summary>
    public string ServiceHost { get; set; }

    /// <summary>Gets or sets the service port (0: none).</summary>
    public int ServicePort { get; set; }

    /// <summary>Gets or sets the maximum number of retries after an error (0: none).</summary>
    public int ErrorMaxRetries { get; set; }

    /// <summary>Gets or sets a value indicating whether DnVision runs as a service.</summary>
    public bool IsService { get; set; }

    /// <summary>Gets or sets a value indicating whether DnVision has a console.</summary>
    public bool HasConsole { get; set; }

    /// <summary>Gets or sets the time zone of the data loggers.</summary>
    public TimeZoneInfo LogTimeZone { get; set; }

    /// <summary>Gets or sets the workplace cleaner cycle (0: off).</summary>
    public int WorkspaceCleanCycle { get; set; }

    /// <summary>Gets or sets the age after which the workplace cleaner removes files (0: off).</summary>
    public int WorkspaceCleanAge { get; set; }

    /// <summary>Gets or sets the age after which the workplace cleaner removes log files (0: off).</summary>
    public int WorkspaceLogCleanAge { get; set; }

    /// <summary>Gets or sets the GUID of the current configuration.</summary>
    public Guid CurrentConfig { get; set; }

    /// <summary>Gets the serial numbers of the autocementation devices.</summary>
    public List<string> DeviceList { get; }
  }
}
