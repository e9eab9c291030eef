/*
 * Builds an XML job description from the loggers of the base class and returns it as UTF-8 bytes
 * or writes it to a file. GetBytes and Write each call CreateDocumentTree, which rebuilds the
 * document from scratch. It resets the server list, adds a file-servers element and a jobs
 * element, and then, for each logger, writes the storage servers its conversion uses and one job
 * entry. A job entry holds download, archive and output settings. GetEntryNode routes each output
 * format into an 'outputFiles' node that is shared by formats with the same data type and group
 * pattern. The Xml document, storageList, nodeLookUp and defaultTarget are instance fields shared
 * by these methods, so two builds on one instance would overwrite each other's state.
 */
namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataConversion
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Text;
  using System.Xml;

  using DE.Velmerix.UniConf.Base.Basics;
  using DE.Velmerix.UniConf.Base.Basics.Exceptions;
  using DE.Velmerix.UniConf.Base.Model;
  using DE.Velmerix.UniConf.Base.Model.OutputFormat;
  using DE.Velmerix.UniConf.Base.Model.Segmentations;
  using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;

  /// <summary>
  /// Configuration, which is generated with a Project.
  /// </summary>
  public class ConverterConfig : AbstractConverterConfig
  {
    #region ConfigFileContent

    /// <summary>Pattern to match all Names.</summary>
    private const string AllNamesPattern = ".*";

    /// <summary>Name of the attribute containing the name of the configuration type.</summary>
    private const string AttrConfigType = "configType";

    /// <summary>Name of the attribute containing the information whether segmentation shall be used or not.</summary>
    private const string AttrUseSegmentation = "useSegmentation";

    /// <summary>
    /// Parameter name for the channel comment pattern, written by CreateMdfOutput and
    /// CreateTextOutput only when the pattern is not empty.
    /// </summary>
    private const string AttrChannelComment = "channelComment";

    /// <summary>
    /// Parameter name for the interface comment pattern, written by CreateMessageTextOutput,
    /// CreateMessagePeakOutput and CreateMessageMdf4Output only when the pattern is set.
    /// </summary>
    private const string AttrInterfaceComment = "interfaceComment";

    /// <summary>
    /// Parameter name for the file comment pattern, added by CreatOutputEntry to any recognized
    /// format whose pattern is not empty.
    /// </summary>
    private const string AttrFileComment = "fileComment";

    /// <summary>
    /// Parameter name for the MDF group comment; only CreateMdfOutput writes it.
    /// </summary>
    private const string AttrGroupComment = "groupComment";

    /// <summary>Value for measurement configuration type.</summary>
    private const string Mcfg = "mcfg";

    /// <summary>Value for transport configuration type.</summary>
    private const string Tcfg = "tcfg";

    /// <summary>XML Element in file converter config, representing a recording segmentation.</summary>
    private const string XmlMeasurement = "measurement";

    /// <summary>XML Element in node 'outputFiles', representing a program configuration output.</summary>
    private const string XmlOutputConfig = "outputConfig";

    /// <summary>Name of the attribute, specifying the description of the data.</summary>
    private const string AttrHdrDescription = "hdrDescription";

    /// <summary>Name of the attribute, specifying the revision of the data.</summary>
    private const string AttrHdrRevision = "hdrRevision";

    /// <summary>Name of the attribute, specifying the version of the data.</summary>
    private const string AttrHdrVersion = "hdrVersion";

    /// <summary>Name of the attribute, specifying the name of the module in the data.</summary>
    private const string AttrHdrModuleName = "hdrModuleName";

    /// <summary>Name of XML element in 'outputFiles' containing SRecordings meta data.</summary>
    private const string OutputSRec = "outputSREC";

    /// <summary>Name of the attribute used to inform Dnv to continue on incomplete conversions.</summary>
    private const string AttrSaveIncomplete = "safeIncomplete";

    /// <summary>Name of attribute configuring MDF compression as uncompressed.</summary>
    private const string AttrComprNone = "none";

    /// <summary>Name of attribute configuring MDF compression as deflate.</summary>
    private const string AttrComprDefl = "deflate";

    /// <summary>Name of attribute configuring MDF compression as transpose deflate.</summary>
    private const string AttrComprTransDefl = "transpose_deflate";

    /// <summary>XML Element in file converter config, representing a trigger segmentation.</summary>
    private const string XmlTrigger = "triggerblock";

    #endregion

    #region Members

    /// <summary>Stores the already written file server entries, where the key is the server name.</summary>
    private Dictionary<string, IDataStorage> storageList;

    /// <summary>Stores the already written 'outputFiles' nodes, where the key is the file grouping.</summary>
    private Dictionary<string, Dictionary<string, XmlNode>> nodeLookUp;

    /// <summary>Stores the data storage of the current output format.</summary>
    private IDataStorage defaultTarget;

    #endregion
    #region Constructor

    /// <summary>Initializes a new instance of the <see cref="ConverterConfig"/> class.</summary>
    public ConverterConfig()
    {
    }

    #endregion

    #region Properties

    /// <summary>Gets or sets the generated XML document.</summary>
    protected XmlDocument Xml { get; set; }

    #endregion

    #region Methods

    /// <inheritdoc />
    public override bool CanHandle(VelmerixVersion version)
    {
      // A null version throws rather than returning false.
      if (version == null)
      {
        // The reported parameter name is read by reflection from the current method's first
        // parameter.
        throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
      }

      // Only version 1.0 is accepted; any other pair, such as 1.1 or 2.0, returns false.
      return version.Major == 1 && version.Minor == 0;
    }

    #region IO Methods

    /// <summary>returns the content of the file</summary>
    /// <returns>the content of the file</returns>
    public override byte[] GetBytes()
    {
      // The tree is rebuilt on every call. When CreateDocumentTree catches one of its handled
      // exceptions, Xml is left null and an empty array is returned below.
      this.CreateDocumentTree();
      if (this.Xml != null)
      {
        var utf8 = new UTF8Encoding();
        // OuterXml gives the whole tree without indentation, and the tree built here has no XML
        // declaration node.
        byte[] bytes = utf8.GetBytes(this.Xml.OuterXml);
        return bytes;
      }

      return new byte[0];
    }

    /// <summary>Writes the documents content to a file.</summary>
    /// <param name="location">Path to the file, that shall be written.</param>
    /// <returns>True, on success.</returns>
    public virtual bool Write(Uri location)
    {
      // A null location throws here instead of yielding false; everything after this point is
      // inside the try.
      if (location == null)
      {
        throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod(), 0);
      }

      bool success;

      try
      {
        // If the build fails, Xml is null and WriteTo below throws, which the catch turns into a
        // false result.
        this.CreateDocumentTree();

        // Indented UTF-8 output; an encoding created without arguments writes no byte order mark.
        // CloseOutput makes closing the writer close the memory stream too, and ToArray below
        // still works on a closed MemoryStream.
        var settings = new XmlWriterSettings() { Encoding = new UTF8Encoding(), ConformanceLevel = ConformanceLevel.Document, Indent = true, CloseOutput = true };
        string fileName;
        if (location.IsAbsoluteUri)
        {
          fileName = location.LocalPath;
        }
        else
        {
          fileName = Path.Combine(Directory.GetCurrentDirectory(), location.ToString());
        }

        // The document goes to memory first, so the escaped text can be post-processed before
        // anything reaches the file.
        using (MemoryStream memoryStream = new MemoryStream())
        {
          using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, settings))
          {
            this.Xml.WriteTo(xmlWriter);
            xmlWriter.Close();
          }

          // File.Create overwrites an existing file of the same name.
          using (FileStream stream = File.Create(fileName))
          {
            var utf8 = new UTF8Encoding();
            // XmlWriter writes tab characters in attribute values as the reference &#x9;. This
            // replace turns them back into literal tabs in the written file.
            string content = utf8.GetString(memoryStream.ToArray()).Replace("&#x9;", "\t");
            var output = utf8.GetBytes(content);
            stream.Write(output, 0, output.Length);
            stream.Close();
          }
        }

        success = true;
      }
      catch
      {
        // Any exception is swallowed and reported only as false. This includes I/O and access
        // errors and exceptions that CreateDocumentTree lets through.
        success = false;
      }

      return success;
    }

    #endregion
    #region Tree creation impl

    /// <summary>Converts .NET-compliant time format to WinDNV-compliant time format.</summary>
    /// <param name="dateTime">Formatted time representation, that shall be replaced.</param>
    /// <returns>WinDNV-compliant time format.</returns>
    /// <example>ConvertTimeFormat("yyyy-MM-dd hh:mm:ss tt") returns "%Y-%m-%d %I:%M:%S %p"</example>
    private static string ConvertTimeFormat(string dateTime)
    {
      // Each run of identical characters is read as one token and mapped to a percent code;
      // characters with no mapping are copied unchanged. Tracing 'yyyy-MM-dd hh:mm:ss tt': 'yyyy'
      // is a run of 4 and gives %Y, '-' is copied, 'MM' gives %m, 'dd' gives %d, 'hh' gives %I,
      // 'mm' gives %M, 'ss' gives %S and 'tt' gives %p. An empty pattern returns an empty string.
      string converted = string.Empty;

      // i is never advanced in the loop header; each case moves it past the characters it
      // consumed.
      for (int i = 0; i < dateTime.Length; )
      {
        int j = i;
        char ch = dateTime[i];
        // j ends one past the run of characters equal to ch, so j - i is the run length and is
        // always at least 1.
        do
        {
          j++;
        }

        while (j < dateTime.Length && ch == dateTime[j]);
        switch (ch)
        {
          case 'd':
            // One 'd' is the day without leading zero (%#d), two are the padded day, three the
            // abbreviated weekday.
            switch (j - i)
            {
              case 1:
                converted += "%#d";
                i = j;
                break;

              case 2:
                converted += "%d";
                i = j;
                break;

              case 3:
                converted += "%a";
                i = j;
                break;

              // Runs longer than four consume exactly four characters, and the rest starts a new
              // run: 'ddddd' gives %A followed by %#d.
              default:
                converted += "%A";
                i += 4;
                break;
            }

            break;

          case 'h':
            switch (j - i)
            {
              case 1:
                converted += "%#I";
                i = j;
                break;

              default:
                converted += "%I";
                i += 2;
                break;
            }

            break;

          case 'H':
            switch (j - i)
            {
              case 1:
                converted += "%#H";
                i = j;
                break;

              // 24-hour hours follow the same rule as 'h': two characters are consumed for runs of
              // two or more.
              default:
                converted += "%H";
                i += 2;
                break;
            }

            break;

          // Lowercase m is minutes (%M) and uppercase M below is month (%m), matching the .NET
          // meaning of each letter.
          case 'm':
            switch (j - i)
            {
              case 1:
                converted += "%#M";
                i = j;
                break;

              default:
                converted += "%M";
                i += 2;
                break;
            }

            break;

          case 'M':
            switch (j - i)
            {
              case 1:
                converted += "%#m";
                i = j;
                break;

              case 2:
                converted += "%m";
                i = j;
                break;

              case 3:
                converted += "%b";
                i = j;
                break;

              // Month runs longer than four consume four characters, so 'MMMMM' gives %B then %#m.
              default:
                converted += "%B";
                i += 4;
                break;
            }

            break;

          case 's':
            switch (j - i)
            {
              case 1:
                converted += "%#S";
                i = j;
                break;

              // Seconds behave like hours and minutes: 'sss' gives %S followed by %#S.
              default:
                converted += "%S";
                i += 2;
                break;
            }

            break;

          // A run of any length of 't' maps to the AM/PM designator and consumes the whole run.
          case 't':
            converted += "%p";
            i = j;
            break;

          case 'y':
            // One 'y' gives %#y, two give %y, three give %#Y, and runs of 4 to 6 all give %Y.
            // Longer runs consume six characters, so 'yyyyyyy' gives %Y then %#y.
            switch (j - i)
            {
              case 1:
                converted += "%#y";
                i = j;
                break;

              case 2:
                converted += "%y";
                i = j;
                break;

              case 3:
                converted += "%#Y";
                i = j;
                break;

              case 4:
              case 5:
              case 6:
                converted += "%Y";
                i = j;
                break;

              default:
                converted += "%Y";
                i += 6;
                break;
            }

            break;

          // Any other run, such as ':' or '/', is copied as is. Quote characters are copied like
          // anything else, and letters between quotes are still converted.
          default:
            converted += dateTime.Substring(i, j - i);
            i = j;
            break;
        }
      }

      return converted;
    }

    /// <summary>Gets the child node with the given name.</summary>
    /// <param name="node">Node with the child.</param>
    /// <param name="name">Name of the searched child.</param>
    /// <returns>Child node or null.</returns>
    private static XmlNode GetChild(XmlNode node, string name)
    {
      // Only direct children are searched, and the first whose Name matches exactly wins; null is
      // returned when none matches.
      XmlNode result = null;
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name == name)
        {
          result = child;
          break;
        }
      }

      return result;
    }

    private void CreateDocumentTree()
    {
      // clear list with written file server entries
      if (this.storageList == null)
      {
        // storageList lives across all loggers of one build, so a server name used by several
        // loggers yields a single file-server entry.
        this.storageList = new Dictionary<string, IDataStorage>();
      }
      else
      {
        this.storageList.Clear();
      }

      try
      {
        // A fresh XmlDocument replaces any earlier one, so each call starts from an empty tree.
        this.Xml = new XmlDocument();

        // Creation of basic document
        XmlElement dnv = this.Xml.CreateElement(ResConversion.XmlUniCan2Dnv);
        this.Xml.AppendChild(dnv);

        // create generic nodes that shall be included in results
        XmlNode jobs = this.Xml.CreateElement(ResConversion.XmlJobs);
        XmlNode fileservers = this.Xml.CreateElement(ResConversion.XmlServers);

        // add generic nodes to document
        dnv.AppendChild(fileservers);
        // The file-servers element comes before jobs, so all server definitions precede the jobs
        // that reference them, although both are filled in the same loop below.
        dnv.AppendChild(jobs);

        // defaultTarget holds only the current logger's conversion default. CreateServerEntries
        // and CreatOutputEntry read it for formats without their own Target.
        foreach (IDataLogger logger in this.Loggers)
        {
          // select logger-specific or project conversion
          Conversion conversion = logger.Conversion ?? logger.Project.ActiveConversion;

          // select default output destination
          this.defaultTarget = conversion.DefaultTarget;

          // create source and target file servers
          this.CreateServerEntries(fileservers, conversion);

          // create job entry in 'jobs'
          this.CreateLoggerEntry(jobs, logger);

          // cleanup
          this.defaultTarget = null;
        }
      }
      catch (NullReferenceException)
      {
        // Only these three exception types are caught, and each leaves Xml null so callers see an
        // empty result. Others leave this method, such as the NotImplementedException from
        // CreateTimeBasedSegmentation.
        this.Xml = null;
      }
      catch (ArgumentException)
      {
        this.Xml = null;
      }
      catch (InvalidOperationException)
      {
        this.Xml = null;
      }
    }

    private void CreateLoggerEntry(XmlNode root, IDataLogger logger)
    {
      // The job entry's children are created in a fixed order: parameters with the VIN, source
      // server reference, download, archive, then the output nodes.
      XmlNode loggerEntry = this.Xml.CreateElement(ResConversion.XmlDataLogger);
      root.AppendChild(loggerEntry);

      // create attributes
      this.AddAttribute(loggerEntry, ResConversion.XmlAttrDeviceId, SerialNumber.GetFileSerNo(logger.SerNo));

      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      loggerEntry.AppendChild(parameters);

      this.CreateParameter(parameters, ResConversion.XmlAttrVin, logger.Vin);

      // select logger-specific or project conversion
      Conversion conversion = logger.Conversion ?? logger.Project.ActiveConversion;

      // create server entry for source data storage
      this.CreateServerReference(loggerEntry, conversion.Source);

      // create download entry
      this.CreateDownloadEntry(loggerEntry, conversion);

      // create archive entry
      this.CreateArchiveEntry(loggerEntry, conversion);

      // The conversion is chosen the same way as in CreateDocumentTree, so every output here
      // refers to a server entry that was already written for this logger.
      this.CreatOutputEntries(loggerEntry, conversion.Targets);
    }

    private void CreatOutputEntries(XmlNode root, Collection<IOutputFormat> formats)
    {
      // Stores the already written 'outputFiles' nodes, where the key is the file grouping.
      this.nodeLookUp = new Dictionary<string, Dictionary<string, XmlNode>>();

      // nodeLookUp is created anew per call, so 'outputFiles' nodes are shared only between
      // formats of the same logger, never across loggers.
      foreach (IOutputFormat format in formats)
      {
        this.CreatOutputEntry(root, format);
      }

      // cleanup
      this.nodeLookUp.Clear();
      // nodeLookUp is null outside this method, so GetEntryNode works only when reached from the
      // loop above.
      this.nodeLookUp = null;
    }

    private void CreatOutputEntry(XmlNode root, IOutputFormat format)
    {
      // From here root is the shared 'outputFiles' node for this format's data type and group, not
      // the job entry.
      root = this.GetEntryNode(root, format);

      /* The following parts of the xml tag 'job' is equal to all conversion targets,
       * thus is allready known due to the 'job' template.
       * <server>somewhere</server>
       * <cycletime>1</cycletime>
       * <maxretries>5</maxretries>
       * <retrycycletime>5</retrycycletime>
       * <delaytime>0</delaytime>
       */
      XmlNode formatOutput = null;
      // Set only for block read output, which gets no log events parameter below.
      bool srecOutput = false;

      // we need this to specify the format-specific xml nodes
      switch (format)
      {
        // The first matching case wins. A format of any type not listed leaves formatOutput null.
        case ChannelMdfOutput mdfOutput:
          formatOutput = this.CreateMdfOutput(root, mdfOutput);
          break;
        case ChannelTextOutput textOutput:
          formatOutput = this.CreateTextOutput(root, textOutput);
          break;
        case MessageTextOutput messageTextOutput:
          formatOutput = this.CreateMessageTextOutput(root, messageTextOutput);
          break;
        case MessagePeakOutput messagePeakOutput:
          formatOutput = this.CreateMessagePeakOutput(root, messagePeakOutput);
          break;
        case MessageMdf4Output messageMdf4Output:
          formatOutput = this.CreateMessageMdf4Output(root, messageMdf4Output);
          break;
        case ProgramConfigOutput configOutput:
          formatOutput = this.CreateProgramConfigOutput(root, configOutput);
          break;
        case LoggingAscOutput ascOutput:
          formatOutput = this.CreateAscLogOutput(root, ascOutput);
          break;
        case LoggingCsvOutput loggingCsvOutput:
          formatOutput = this.CreateCsvLogOutput(root, loggingCsvOutput);
          break;
        case LoggingMdfOutput loggingMdfOutput:
          formatOutput = this.CreateMdfLogOutput(root, loggingMdfOutput);
          break;
        case BlockReadOutput srecOut:
          formatOutput = this.CreateBlockReadOutput(root, srecOut);
          srecOutput = true;
          break;
      }

      // Only a recognized format gets file pattern, server reference, segmentation and
      // post-processing. The group and type attributes below are set either way, so an
      // unrecognized format can leave an 'outputFiles' node with just those two attributes.
      if (formatOutput != null)
      {
        this.CreateFilePattern(formatOutput, format);
        // A format without its own Target falls back to the conversion default target set in
        // CreateDocumentTree.
        this.CreateServerReference(formatOutput, format.Target ?? this.defaultTarget);
        this.CreateSegmentation(formatOutput, format);
        this.CreateSecondaryProcessing(formatOutput, format.SecondaryProcessing);

        // From here formatOutput is the format's parameters child. Each builder appends that
        // element as its first child, so GetChild finds it ahead of the file pattern and the later
        // children.
        formatOutput = GetChild(formatOutput, ResConversion.XmlParameters);

        if (!srecOutput)
        {
          // bool.ToString gives 'True' or 'False', which is lowercased here. ExtendedLog replaces
          // the value only when both LogEvents and ExtendedLogEvents are true; extended logging
          // alone still yields 'false'.
          string value = format.LogEvents.ToString().ToLowerInvariant();
          if (format.LogEvents && format.ExtendedLogEvents)
          {
            value = ResConversion.ExtendedLog;
          }

          this.CreateParameter(formatOutput, ResConversion.XmlAttrLogEvents, value);
        }

        // The time zone id is written unchanged. A null TimeZone raises a NullReferenceException,
        // which CreateDocumentTree catches and answers by discarding the whole document.
        string timeZoneId = format.TimeZone.Id;
        this.CreateParameter(formatOutput, ResConversion.XmlAttrTimeZone, timeZoneId);

        // Optional file comment generation
        if (!string.IsNullOrEmpty(format.FileCommentPattern))
        {
          this.CreateParameter(formatOutput, AttrFileComment, format.FileCommentPattern);
        }
      }

      // set group attribute
      string groupName;
      // Same fallback as in GetEntryNode: an empty pattern becomes '.*', so the attribute equals
      // the lookup key of the node.
      if (string.IsNullOrEmpty(format.GroupNamePattern))
      {
        groupName = AllNamesPattern;
      }
      else
      {
        groupName = format.GroupNamePattern;
      }

      // Formats sharing this node write the same group value again. The type attribute set next
      // also replaces the one CreateTextOutput and CreateCsvLogOutput put on this node, since
      // Append replaces attributes of the same name.
      this.AddAttribute(root, ResConversion.XmlAttrGroupName, groupName);

      // set type attribute
      this.AddAttribute(root, ResConversion.XmlAttrType, format.DataType);
    }

    private XmlNode CreateBlockReadOutput(XmlNode root, BlockReadOutput output)
    {
      // Set nodeFormat
      XmlNode node = this.Xml.CreateElement(OutputSRec);
      // Block read output uses an element name defined in this class rather than in ResConversion.
      root.AppendChild(node);

      // Set parameters
      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      node.AppendChild(parameters);

      if (output.SaveIncomplete)
      {
        // Written only when true, and as 'True' with a capital letter, because bool.ToString gives
        // that even with the invariant culture; other flags in this class use lowercase 'true'.
        this.CreateParameter(parameters, AttrSaveIncomplete, true.ToString(CultureInfo.InvariantCulture));
      }

      // Each header parameter is optional and is skipped when null or empty.
      if (!string.IsNullOrEmpty(output.ModuleName))
      {
        this.CreateParameter(parameters, AttrHdrModuleName, output.ModuleName);
      }

      if (!string.IsNullOrEmpty(output.Version))
      {
        this.CreateParameter(parameters, AttrHdrVersion, output.Version);
      }

      if (!string.IsNullOrEmpty(output.Revision))
      {
        this.CreateParameter(parameters, AttrHdrRevision, output.Revision);
      }

      if (!string.IsNullOrEmpty(output.Description))
      {
        this.CreateParameter(parameters, AttrHdrDescription, output.Description);
      }

      return node;
    }

    private XmlNode CreateMdfLogOutput(XmlNode root, LoggingMdfOutput output)
    {
      // Versions of 400 and above select the MDF4 channel element and also get version and
      // compression parameters. For example, 330 gives the older element with neither, and 410
      // gives the MDF4 element with version '410'.
      bool isMdf4 = output.MdfVersion >= 400;
      XmlNode format = this.Xml.CreateElement(isMdf4 ? ResConversion.XmlOutputMdf4Ch : ResConversion.XmlOutputMdf);
      root.AppendChild(format);

      // create mdfversion specific parameters-node
      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      format.AppendChild(parameters);

      // These four fields are skipped only when null; an empty string is still written as a
      // parameter.
      if (output.Author != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlAuthor, output.Author);
      }

      if (output.Department != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlDepartment, output.Department);
      }

      if (output.Project != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlProject, output.Project);
      }

      if (output.Subject != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlSubject, output.Subject);
      }

      if (isMdf4)
      {
        this.CreateParameter(parameters, ResConversion.XmlMdfVersion, string.Format("{0}", output.MdfVersion));

        // Compression 1 maps to deflate and 2 to transpose_deflate. Any other value, whether 0 or
        // out of range, falls back to none.
        string compression = output.Compression == 1 ? AttrComprDefl : output.Compression == 2 ? AttrComprTransDefl : AttrComprNone;

        this.CreateParameter(parameters, ResConversion.XmlMdfCompression, compression);
      }

      return format;
    }

    private XmlNode CreateCsvLogOutput(XmlNode root, LoggingCsvOutput text)
    {
      XmlNode format = this.Xml.CreateElement(ResConversion.XmlOutputText);
      // Right after this, the type attribute of root is set to ChannelGroup. CreatOutputEntry
      // later replaces it with format.DataType, because Append replaces an attribute of the same
      // name.
      root.AppendChild(format);

      // specify data type (inside of jobs template)
      this.AddAttribute(root, ResConversion.XmlAttrType, ResConversion.ChannelGroup);

      // add basic parameters for text output
      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      // All values below come from text.Locale. A short date pattern of 'M/d/yyyy' becomes
      // '%#m/%#d/%Y', and a short time pattern of 'h:mm tt' becomes '%#I:%M %p'.
      format.AppendChild(parameters);

      // set locale for csv files
      this.CreateParameter(parameters, ResConversion.XmlLocale, text.Locale.ThreeLetterWindowsLanguageName);

      // set date format
      this.CreateParameter(parameters, ResConversion.XmlDateFormat, ConvertTimeFormat(text.Locale.DateTimeFormat.ShortDatePattern));

      // set time format
      this.CreateParameter(parameters, ResConversion.XmlTimeFormat, ConvertTimeFormat(text.Locale.DateTimeFormat.ShortTimePattern));

      // set decimal delimiter
      this.CreateParameter(parameters, ResConversion.XmlDecimalDelimiter, text.Locale.NumberFormat.NumberDecimalSeparator);

      // Precision is the locale's default number of decimal digits, formatted with the invariant
      // culture.
      string precision = text.Locale.NumberFormat.NumberDecimalDigits.ToString(CultureInfo.InvariantCulture);
      this.CreateParameter(parameters, ResConversion.XmlPrecision, precision); // set precision for csv files

      // The column separator is written only when set; otherwise no parameter appears for it.
      if (!string.IsNullOrEmpty(text.ColumnSeparator))
      {
        this.CreateParameter(parameters, ResConversion.XmlColumnSeparator, text.ColumnSeparator);
      }

      return format;
    }

    private XmlNode CreateAscLogOutput(XmlNode root, LoggingAscOutput format)
    {
      // create node and attach to root
      XmlNode xmlNode = this.Xml.CreateElement(ResConversion.XmlOutputVectorAscii);
      root.AppendChild(xmlNode);

      // Always writes exactly two parameters, time stamps and number base. CreateMessageTextOutput
      // uses the same element name and adds optional flags.
      string param;

      // Add basic parameters
      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      xmlNode.AppendChild(parameters);

      // Time Stamps
      param = format.AbsoluteTime ? "absolute" : "relative";
      this.CreateParameter(parameters, ResConversion.XmlAttrTimeStamps, param);

      // Number Base
      param = format.DecimalOutput ? "dec" : "hex";
      this.CreateParameter(parameters, ResConversion.XmlAttrNumberBase, param);

      return xmlNode;
    }

    private XmlNode CreateProgramConfigOutput(XmlNode root, ProgramConfigOutput config)
    {
      XmlNode configNode = this.Xml.CreateElement(XmlOutputConfig);
      root.AppendChild(configNode);

      // The parameters element is filled before it is attached. It is still the first child of
      // configNode, so GetChild in CreatOutputEntry finds it.
      XmlNode configParam = this.Xml.CreateElement(ResConversion.XmlParameters);

      // Measurement and Transport are checked independently. Both true writes two configType
      // parameters, mcfg then tcfg; neither true writes none.
      if (config.Measurement)
      {
        this.CreateParameter(configParam, AttrConfigType, Mcfg);
      }

      if (config.Transport)
      {
        this.CreateParameter(configParam, AttrConfigType, Tcfg);
      }

      configNode.AppendChild(configParam);

      // useSegmentation only signals that segmentations exist; CreateSegmentation adds the
      // segmentation elements themselves. A null Segmentations collection throws here, whereas
      // CreateSegmentation tolerates it.
      if (config.Segmentations.Count > 0)
      {
        this.CreateParameter(configParam, AttrUseSegmentation, "true");
      }

      return configNode;
    }

    private XmlNode CreateMessageTextOutput(XmlNode root, MessageTextOutput format)
    {
      // create node an attach to root
      XmlNode xmlNode = this.Xml.CreateElement(ResConversion.XmlOutputVectorAscii);
      root.AppendChild(xmlNode);

      // Same element and first two parameters as CreateAscLogOutput, followed by flags that are
      // written only when set.
      string param;

      // Add basic parameters
      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      xmlNode.AppendChild(parameters);

      // Time Stamps
      param = format.AbsoluteTime ? "absolute" : "relative";
      this.CreateParameter(parameters, ResConversion.XmlAttrTimeStamps, param);

      // Number Base
      param = format.DecimalOutput ? "dec" : "hex";
      this.CreateParameter(parameters, ResConversion.XmlAttrNumberBase, param);

      // Long Messages
      if (format.NoLongMessages)
      {
        // Flags appear only when true; false is expressed by leaving the parameter out.
        this.CreateParameter(parameters, ResConversion.XmlAttrNoLongMsg, "true");
      }

      // J1939 Format
      if (format.NoJ1939Format)
      {
        this.CreateParameter(parameters, ResConversion.XmlAttrNoJ1939Form, "true");
      }

      // Optional interface comment generation
      if (!string.IsNullOrEmpty(format.InterfaceCommentPattern))
      {
        this.CreateParameter(parameters, AttrInterfaceComment, format.InterfaceCommentPattern);
      }

      return xmlNode;
    }

    private XmlNode CreateMessagePeakOutput(XmlNode root, MessagePeakOutput format)
    {
      // create node an attach to root
      XmlNode xmlNode = this.Xml.CreateElement(ResConversion.XmlOutputPeakTrace);
      // Unlike CreateMessageTextOutput, no time stamp or number base parameters are written, only
      // the optional flags and interface comment.
      root.AppendChild(xmlNode);

      // Add basic parameters
      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      xmlNode.AppendChild(parameters);

      // Long Messages
      if (format.NoLongMessages)
      {
        this.CreateParameter(parameters, ResConversion.XmlAttrNoLongMsg, "true");
      }

      // J1939 Format
      if (format.NoJ1939Format)
      {
        this.CreateParameter(parameters, ResConversion.XmlAttrNoJ1939Form, "true");
      }

      // Optional interface comment generation
      if (!string.IsNullOrEmpty(format.InterfaceCommentPattern))
      {
        this.CreateParameter(parameters, AttrInterfaceComment, format.InterfaceCommentPattern);
      }

      return xmlNode;
    }

    /// <summary>Gets the node, where the child node for the given data format shall be written to.</summary>
    /// <param name="root">Root node, where no child with the given values exists.</param>
    /// <param name="format">Defines the resulting nodes type attribute.</param>
    /// <returns>The requested node for the given values.</returns>
    private XmlNode GetEntryNode(XmlNode root, IOutputFormat format)
    {
      // Two-level lookup, first by data type and then by group pattern, to one 'outputFiles' node.
      // Two formats with the same DataType and no group pattern both map to the key '.*' and share
      // one node. A third with the same DataType and the pattern 'A.*' gets its own node.
      XmlNode outputNode;
      Dictionary<string, XmlNode> dataTypeNodes;

      // try to find (or create) the subset for sorting by data type
      if (this.nodeLookUp.ContainsKey(format.DataType))
      {
        dataTypeNodes = this.nodeLookUp[format.DataType];
      }
      else
      {
        dataTypeNodes = new Dictionary<string, XmlNode>();
        this.nodeLookUp.Add(format.DataType, dataTypeNodes);
      }

      string groupName;
      if (string.IsNullOrEmpty(format.GroupNamePattern))
      {
        groupName = AllNamesPattern;
      }
      else
      {
        groupName = format.GroupNamePattern;
      }

      // try to find a file grouping node already created
      if (dataTypeNodes.ContainsKey(groupName))
      {
        outputNode = dataTypeNodes[groupName];
      }
      else
      {
        outputNode = this.Xml.CreateElement(ResConversion.XmlOutputFiles);
        dataTypeNodes.Add(groupName, outputNode);
        // New nodes are appended to the job entry in the order their first format appears.
        root.AppendChild(outputNode);
      }

      return outputNode;
    }

    private void CreateFilePattern(XmlNode root, IOutputFormat output)
    {
      // One file pattern element per format, placed after its parameters element. InnerText is
      // escaped when the XML is written.
      XmlNode pattern = this.Xml.CreateElement(ResConversion.XmlFilePattern);
      root.AppendChild(pattern);
      pattern.InnerText = output.FilePattern;
    }

    private XmlNode CreateMdfOutput(XmlNode root, ChannelMdfOutput output)
    {
      // Same version threshold as CreateMdfLogOutput: 400 and above give the MDF4 element plus
      // version and compression.
      bool isMdf4 = output.MdfVersion >= 400;
      XmlNode format = this.Xml.CreateElement(isMdf4 ? ResConversion.XmlOutputMdf4Ch : ResConversion.XmlOutputMdf);
      root.AppendChild(format);

      // create mdfversion specific parameters-node
      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      format.AppendChild(parameters);

      if (output.Author != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlAuthor, output.Author);
      }

      if (output.Department != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlDepartment, output.Department);
      }

      if (output.Project != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlProject, output.Project);
      }

      if (output.Subject != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlSubject, output.Subject);
      }

      // Optional MDF group comment generation.
      if (!string.IsNullOrEmpty(output.MdfGroupComment))
      {
        // Group and channel comments are written before the MDF4-only parameters.
        this.CreateParameter(parameters, AttrGroupComment, output.MdfGroupComment);
      }

      // Optional channel comment generation
      if (!string.IsNullOrEmpty(output.ChannelCommentPattern))
      {
        this.CreateParameter(parameters, AttrChannelComment, output.ChannelCommentPattern);
      }

      if (isMdf4)
      {
        this.CreateParameter(parameters, ResConversion.XmlMdfVersion, string.Format("{0}", output.MdfVersion));

        // Same compression mapping as the other MDF builders: 1 is deflate, 2 is
        // transpose_deflate, anything else is none.
        string compression = output.Compression == 1 ? AttrComprDefl : output.Compression == 2 ? AttrComprTransDefl : AttrComprNone;

        this.CreateParameter(parameters, ResConversion.XmlMdfCompression, compression);
      }

      return format;
    }

    private XmlNode CreateMessageMdf4Output(XmlNode root, MessageMdf4Output output)
    {
      // create mdfversion specific node
      XmlNode format = this.Xml.CreateElement(ResConversion.XmlOutputMdf4Msg);
      // This always produces the MDF4 message element. MdfVersion is written as given, without the
      // 400 threshold of the channel builders.
      root.AppendChild(format);

      // found parameters to set
      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      format.AppendChild(parameters);

      if (output.Author != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlAuthor, output.Author);
      }

      if (output.Department != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlDepartment, output.Department);
      }

      if (output.Project != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlProject, output.Project);
      }

      if (output.Subject != null)
      {
        this.CreateParameter(parameters, ResConversion.XmlSubject, output.Subject);
      }

      // Optional interface comment generation
      if (!string.IsNullOrEmpty(output.InterfaceCommentPattern))
      {
        this.CreateParameter(parameters, AttrInterfaceComment, output.InterfaceCommentPattern);
      }

      this.CreateParameter(parameters, ResConversion.XmlMdfVersion, string.Format("{0}", output.MdfVersion));

      string compression = output.Compression == 1 ? AttrComprDefl : output.Compression == 2 ? AttrComprTransDefl : AttrComprNone;

      this.CreateParameter(parameters, ResConversion.XmlMdfCompression, compression);

      return format;
    }

    private XmlNode CreateTextOutput(XmlNode root, ChannelTextOutput text)
    {
      XmlNode format = this.Xml.CreateElement(ResConversion.XmlOutputText);
      // Same as CreateCsvLogOutput except for the optional channel comment, which is written
      // between decimal delimiter and precision. The type attribute set next is likewise replaced
      // later by CreatOutputEntry.
      root.AppendChild(format);

      // specify data type (inside of jobs template)
      this.AddAttribute(root, ResConversion.XmlAttrType, ResConversion.ChannelGroup);

      // add basic parameters for text output
      XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
      format.AppendChild(parameters);

      // set locale for csv files
      this.CreateParameter(parameters, ResConversion.XmlLocale, text.Locale.ThreeLetterWindowsLanguageName);

      // set date format
      this.CreateParameter(parameters, ResConversion.XmlDateFormat, ConvertTimeFormat(text.Locale.DateTimeFormat.ShortDatePattern));

      // set time format
      this.CreateParameter(parameters, ResConversion.XmlTimeFormat, ConvertTimeFormat(text.Locale.DateTimeFormat.ShortTimePattern));

      // set decimal delimiter
      this.CreateParameter(parameters, ResConversion.XmlDecimalDelimiter, text.Locale.NumberFormat.NumberDecimalSeparator);

      // Optional channel comment generation
      if (!string.IsNullOrEmpty(text.ChannelCommentPattern))
      {
        this.CreateParameter(parameters, AttrChannelComment, text.ChannelCommentPattern);
      }

      string precision = text.Locale.NumberFormat.NumberDecimalDigits.ToString(CultureInfo.InvariantCulture);
      this.CreateParameter(parameters, ResConversion.XmlPrecision, precision); // set precision for csv files

      if (!string.IsNullOrEmpty(text.ColumnSeparator))
      {
        this.CreateParameter(parameters, ResConversion.XmlColumnSeparator, text.ColumnSeparator);
      }

      return format;
    }

    private void CreateSecondaryProcessing(XmlNode root, ISecondaryProcessing secProc)
    {
      // A null secProc adds no post-processing element at all.
      if (secProc == null)
      {
        return;
      }

      XmlNode postProc = this.Xml.CreateElement(ResConversion.XmlPostProc);
      root.AppendChild(postProc);

      // create attribute workDir for 'postProc'
      if (!string.IsNullOrEmpty(secProc.WorkDir))
      {
        // Backslashes are doubled, so C:\tools\bin becomes C:\\tools\\bin. A null or empty work
        // directory omits the attribute.
        this.AddAttribute(postProc, ResConversion.XmlAttrWorkDir, secProc.WorkDir.Replace(@"\", @"\\"));
      }

      XmlNode cmdLine = this.Xml.CreateElement(ResConversion.XmlCmdLine);
      postProc.AppendChild(cmdLine);

      // The 'D' format with the invariant culture writes plain decimal digits, with a leading
      // minus sign if the value is negative.
      this.AddAttribute(cmdLine, ResConversion.XmlAttrWait, secProc.WaitTime.ToString("D", CultureInfo.InvariantCulture));
      // Visible becomes 'true' or 'false'.
      this.AddAttribute(cmdLine, ResConversion.XmlAttrShowCons, secProc.Visible.ToString().ToLowerInvariant());

      // The command line gets the same backslash doubling. A null CmdLine throws a
      // NullReferenceException, which CreateDocumentTree catches.
      cmdLine.InnerText = secProc.CmdLine.Replace(@"\", @"\\");
    }

    private void CreateSegmentation(XmlNode root, IOutputFormat format)
    {
      // Null or empty collections add no segmentation element at all.
      if (format.Segmentations == null || format.Segmentations.Count == 0)
      {
        return;
      }

      XmlNode segmentation = this.Xml.CreateElement(ResConversion.XmlSegmentation);
      root.AppendChild(segmentation);

      // Each segmentation adds one child, except frequent segmentation, which expands into several
      // hour-based entries. The first matching type test wins, and types not tested here are
      // skipped silently.
      foreach (ISegmentation segm in format.Segmentations)
      {
        if (segm is PowerSegmentation)
        {
          XmlNode power = this.Xml.CreateElement(ResConversion.XmlPower);
          segmentation.AppendChild(power);
        }
        else if (segm is RebootSegmentation)
        {
          this.CreateRebootSegmenation(segmentation, segm as RebootSegmentation);
        }
        else if (segm is TimeBasedSegmentation)
        {
          this.CreateTimeBasedSegmentation(segmentation, segm as TimeBasedSegmentation);
        }
        else if (segm is RecordingSegmentation)
        {
          segmentation.AppendChild(this.Xml.CreateElement(XmlMeasurement));
        }
        else if (segm is TriggerSegmentation)
        {
          segmentation.AppendChild(this.Xml.CreateElement(XmlTrigger));
        }
        else if (segm is FrequentSegmentation)
        {
          uint iSegPerHour = ((FrequentSegmentation)segm).SegPerHour;

          // Refuse too little files
          if (iSegPerHour < 2)
          {
            // Values below 2, including 0, are raised to 2.
            iSegPerHour = 2;
          }

          // Refuse files less than 2 minutes
          if (iSegPerHour > 30)
          {
            // Values above 30 are lowered to 30.
            iSegPerHour = 30;
          }

          // Despite its name, the value is the step in minutes, 60 / n. With n = 4 it is 15,
          // giving start minutes 0, 15, 30 and 45. With n = 7 it is about 8.57, and the cast
          // truncates the minutes to 0, 8, 17, 25, 34, 42 and 51.
          double seconds = 60.0 / iSegPerHour;
          for (int i = 0; i < iSegPerHour; i++)
          {
            // An hour base reads only minute and second of StartTime, so the fixed date and empty
            // name just fill the object. The clamp keeps the largest minute, 60 * (n - 1) / n,
            // below 60, as the DateTime constructor requires.
            this.CreateTimeBasedSegmentation(segmentation, new TimeBasedSegmentation() { TimeBaseValue = TimeBase.Hour, Name = string.Empty, StartTime = new DateTime(2000, 1, 1, 0, (int)(seconds * i), 0) });
          }
        }
      }
    }

    private void CreateTimeBasedSegmentation(XmlNode root, TimeBasedSegmentation segmentation)
    {
      XmlNode time = null;
      string startTime;

      // Each base picks its element and the parts of StartTime used in the start-time attribute;
      // other parts are ignored. Day, for example, uses hour, minute and second but not the date.
      switch (segmentation.TimeBaseValue)
      {
        case TimeBase.Day:
          time = this.Xml.CreateElement(ResConversion.XmlDay);
          startTime = string.Format(
              CultureInfo.InvariantCulture,
              ResConversion.FormatTime,
              segmentation.StartTime.Hour,
              segmentation.StartTime.Minute,
              segmentation.StartTime.Second);
          break;
        case TimeBase.Hour:
          time = this.Xml.CreateElement(ResConversion.XmlHour);
          startTime = string.Format(CultureInfo.InvariantCulture, ResConversion.FormatHour, segmentation.StartTime.Minute, segmentation.StartTime.Second);
          break;
        case TimeBase.Month:
          time = this.Xml.CreateElement(ResConversion.XmlMonth);
          startTime = string.Format(
              CultureInfo.InvariantCulture,
              ResConversion.FormatTime,
              segmentation.StartTime.Hour,
              segmentation.StartTime.Minute,
              segmentation.StartTime.Second);
          // Month entries also carry the day of month, such as '15' for the 15th.
          string day = segmentation.StartTime.Day.ToString(CultureInfo.InvariantCulture);
          this.AddAttribute(time, ResConversion.XmlAttrDay, day);
          break;
        case TimeBase.Week:
          time = this.Xml.CreateElement(ResConversion.XmlWeek);
          startTime = string.Format(
              CultureInfo.InvariantCulture,
              ResConversion.FormatTime,
              segmentation.StartTime.Hour,
              segmentation.StartTime.Minute,
              segmentation.StartTime.Second);
          // DayOfWeek.ToString gives the enum name, such as 'Monday', independent of culture.
          string weekday = segmentation.StartTime.DayOfWeek.ToString();
          this.AddAttribute(time, ResConversion.XmlAttrWeekday, weekday);
          break;
        default:
          // Any other TimeBase throws NotImplementedException. CreateDocumentTree does not catch
          // it, so it reaches GetBytes' caller, while Write turns it into false.
          throw new NotImplementedException();
      }

      // The element is attached only after the switch, so an unsupported base leaves nothing in
      // the tree.
      root.AppendChild(time);

      this.AddAttribute(time, ResConversion.XmlAttrStartTime, startTime);
    }

    private void CreateRebootSegmenation(XmlNode root, RebootSegmentation segmentation)
    {
      XmlNode reboot = this.Xml.CreateElement(ResConversion.XmlReboot);
      root.AppendChild(reboot);

      // The gap time is formatted with the invariant culture, so its text does not depend on the
      // machine's locale.
      this.AddAttribute(reboot, ResConversion.XmlAttrTimeGap, segmentation.GapTime.ToString(CultureInfo.InvariantCulture));
    }

    private void CreateArchiveEntry(XmlNode root, Conversion conversion)
    {
      XmlNode archiveEntry = this.Xml.CreateElement(ResConversion.XmlArchive);
      root.AppendChild(archiveEntry);

      string a = conversion.CleanSchedule.ToString(CultureInfo.InvariantCulture);
      // Cycle time, maximum age and delay are always written.
      this.AddAttribute(archiveEntry, ResConversion.XmlAttrCycleTime, a);

      a = conversion.CleanAgeLimit.ToString(CultureInfo.InvariantCulture);
      this.AddAttribute(archiveEntry, ResConversion.XmlAttrMaxAge, a);

      // Only set this attribute if a reasonably attribute value is set.
      if (conversion.CleanAgeLimitLog > 0)
      {
        // A log age limit of zero or less leaves this attribute out.
        a = conversion.CleanAgeLimitLog.ToString(CultureInfo.InvariantCulture);
        this.AddAttribute(archiveEntry, ResConversion.XmlAttrMaxAgeLog, a);
      }

      this.AddAttribute(archiveEntry, ResConversion.XmlAttrDelayTime, conversion.CleanDelay.ToString(CultureInfo.InvariantCulture));
    }

    private void CreateDownloadEntry(XmlNode root, Conversion conversion)
    {
      XmlNode downloadEntry = this.Xml.CreateElement(ResConversion.XmlDownload);
      root.AppendChild(downloadEntry);

      string a = conversion.DownloadSchedule.ToString(CultureInfo.InvariantCulture);
      // All four download values are always written, each formatted with the invariant culture.
      this.AddAttribute(downloadEntry, ResConversion.XmlAttrCycleTime, a);

      a = conversion.DownloadMaxRetries.ToString(CultureInfo.InvariantCulture);
      this.AddAttribute(downloadEntry, ResConversion.XmlAttrMaxRetries, a);

      a = conversion.DownloadRetrySchedule.ToString(CultureInfo.InvariantCulture);
      this.AddAttribute(downloadEntry, ResConversion.XmlAttrRetryCycleTime, a);

      a = conversion.DownloadDelay.ToString(CultureInfo.InvariantCulture);
      this.AddAttribute(downloadEntry, ResConversion.XmlAttrDelayTime, a);
    }

    private void CreateServerReference(XmlNode node, IDataStorage storage)
    {
      XmlNode serverRef = this.Xml.CreateElement(ResConversion.XmlServerref);
      node.AppendChild(serverRef);

      // Only the storage name is written; it refers to the file-server entry of the same name
      // created in CreateServerEntries. A null storage throws a NullReferenceException, which
      // CreateDocumentTree catches.
      this.AddAttribute(serverRef, ResConversion.XmlAttrFileServer, storage.Name);
    }

    private void CreateServerEntries(XmlNode root, Conversion conversion)
    {
      XmlNode fileServer;

      // obtain source server information
      string key = conversion.Source.Name;
      // Entries are keyed by storage name only. A second storage whose name is already in
      // storageList is not written, even if its location differs.
      if (!this.storageList.ContainsKey(key))
      {
        fileServer = this.Xml.CreateElement(ResConversion.XmlFileserver);
        root.AppendChild(fileServer);

        this.SetServerEntry(fileServer, conversion.Source);
        this.storageList.Add(key, conversion.Source);
      }

      // obtain all target server information
      foreach (IOutputFormat output in conversion.Targets)
      {
        // Targets fall back to the default target exactly as in CreatOutputEntry, so each server
        // reference written for an output has a matching entry.
        IDataStorage tmpTarget = output.Target == null ? this.defaultTarget : output.Target;

        key = tmpTarget.Name;
        if (!this.storageList.ContainsKey(key))
        {
          fileServer = this.Xml.CreateElement(ResConversion.XmlFileserver);
          root.AppendChild(fileServer);

          this.SetServerEntry(fileServer, tmpTarget);
          this.storageList.Add(key, tmpTarget);
        }
      }
    }

    private void SetServerEntry(XmlNode node, IDataStorage storage)
    {
      XmlAttribute attribute = this.Xml.CreateAttribute(ResConversion.XmlAttrPrototype);
      node.Attributes.Append(attribute);

      if (storage.Location.IsFile)
      {
        attribute.Value = ResConversion.DnvLocal;
      }
      else
      {
        attribute.Value = storage.Location.Scheme;
      }

      attribute = this.Xml.CreateAttribute(ResConversion.XmlAttrName);
      attribute.Value = storage.Name;
      node.Attributes.Append(attribute);

      // Servers are tested first, so a storage that is both a server and a LocalStorage takes this
      // branch.
      if (storage is IStorageServer)
      {
        IStorageServer server = storage as IStorageServer;

        XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
        node.AppendChild(parameters);

        this.CreateParameter(parameters, ResConversion.XmlBaseDir, server.Location.AbsolutePath);
        this.CreateParameter(parameters, ResConversion.XmlMaxSessions, server.SessionLimit.ToString(CultureInfo.InvariantCulture));
        this.CreateParameter(parameters, ResConversion.XmlTimeout, server.Timeout.ToString(CultureInfo.InvariantCulture));
        this.CreateParameter(parameters, ResConversion.XmlServerName, server.Location.Host);
        this.CreateParameter(parameters, ResConversion.XmlPort, server.Port.ToString(CultureInfo.InvariantCulture));
        this.CreateParameter(parameters, ResConversion.XmlUserName, server.UserName);
        // The password is cast to string and written as a plain parameter value.
        this.CreateParameter(parameters, ResConversion.XmlPassword, (string)server.Password);

        // A path with any lowercase letter, such as '/Data', adds the NoMakeUpper parameter with
        // value '1'. A path like '/DATA' gets none.
        if (server.Location.AbsolutePath.Any(Char.IsLower))
        {
          this.CreateParameter(parameters, ResConversion.XmlAttrNoMakeUpper, "1");
        }
      }
      else
      {
        // Storages that are neither servers nor LocalStorage get only the prototype and name
        // attributes.
        if (storage is LocalStorage)
        {
          LocalStorage local = storage as LocalStorage;

          XmlNode parameters = this.Xml.CreateElement(ResConversion.XmlParameters);
          node.AppendChild(parameters);

          // Backslashes in the local path are replaced using the Backslash and BackslashEscape
          // resource values.
          string path = local.Location.LocalPath.Replace(Resources.Backslash, Resources.BackslashEscape);

          this.CreateParameter(parameters, ResConversion.XmlBaseDir, path);
          // Local storage gets a fixed session limit from ResConversion rather than a value from
          // the storage.
          this.CreateParameter(parameters, ResConversion.XmlMaxSessions, ResConversion.MaxConnections);
        }
      }
    }

    private void CreateParameter(XmlNode root, string name, string value)
    {
      // Each parameter is a separate element with name and value attributes. Repeated names under
      // one parent stay separate elements, as with the two configType entries.
      XmlNode parameter = this.Xml.CreateElement(ResConversion.XmlParameter);
      root.AppendChild(parameter);

      XmlAttribute attribute = this.Xml.CreateAttribute(ResConversion.XmlAttrName);
      attribute.Value = name;
      parameter.Attributes.Append(attribute);

      attribute = this.Xml.CreateAttribute(ResConversion.XmlAttrValue);
      attribute.Value = value;
      parameter.Attributes.Append(attribute);
    }

    private void AddAttribute(XmlNode node, string name, string value)
    {
      // XmlAttributeCollection.Append replaces an existing attribute of the same name, so calling
      // this twice on one node keeps only the last value.
      XmlAttribute attribute = this.Xml.CreateAttribute(name);
      attribute.Value = value;
      node.Attributes.Append(attribute);
    }

    #endregion

    #endregion
  }
}
