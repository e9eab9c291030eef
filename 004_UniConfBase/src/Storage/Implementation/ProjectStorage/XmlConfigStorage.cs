/*
 * Loads and saves a recording configuration as an XML document whose root element is
 * "Configuration". Load first finds each top-level list element by name, then reads them in a
 * fixed order: signal sources, signals, modules, interfaces and devices, filters, series,
 * conditions, triggers, groups, outputs, send groups and auto-wake, followed by global settings.
 * Objects are linked through the id dictionaries held in the fields, and the Resolve calls at the
 * end of Load use them for references that can only be settled once everything exists. Write
 * builds the document in its own order, starting the file version at 512 and calling
 * SetMinFileVersion wherever a written feature needs more, then saves through the base class.
 */
namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.IO;
  using System.Xml;

  using DE.Velmerix.UniConf.Base.Basics;
  using DE.Velmerix.UniConf.Base.Interfaces;
  using DE.Velmerix.UniConf.Base.Model;
  using DE.Velmerix.UniConf.Base.Model.Conditions;
  using DE.Velmerix.UniConf.Base.Model.Functions;
  using DE.Velmerix.UniConf.Base.Model.Protocols;
  using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
  using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
  using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
  using DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;
  using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
  using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2;
  using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
  using DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals;
  using DE.Velmerix.UniConf.Base.Model.Trigger;

  /// <summary>
  /// Diese Klasse liest und schreibt Konfigurationen im XML-Format
  /// </summary>
  public partial class XmlConfigStorage : XmlBasicStorage, IConfigStorage
  {
    #region Fields

    // Hashtables for faster Triggerable object resolve
    private SortedList<uint, uint> ccpChannelToDaqListId;
    /// <summary>
    /// Lookup from a uint key to a CCP raster object, kept beside ccpChannelToDaqListId for the CCP
    /// resolve steps that run at the end of Load.
    /// </summary>
    private SortedList<uint, CcpRaster> ccpChannelToRaster;

    /// <summary>
    /// Conditions for conversion into global list
    /// </summary>
    private Dictionary<uint, Condition> conditions;
    private uint currentDaqNo;

    // Triggerable resolve only works with a reverse dictionary
    // causing a certain redundance 
    private Dictionary<DaqList, uint> daqListsToId;
    /// <summary>
    /// Two-level lookup: the outer uint key selects an inner map of CCP raster objects keyed by
    /// uint.
    /// </summary>
    private Dictionary<uint, Dictionary<uint, CcpRaster>> deviceRasters;
    /// <summary>
    /// Devices read during Load, keyed by uint id, so that later phases can refer to them by
    /// number.
    /// </summary>
    private Dictionary<uint, IMeasureDevice> devices;
    private Dictionary<uint, CcpChannel> idToCcpChannel;
    private Dictionary<uint, DaqList> idToDaqList;

    /// <summary>
    /// Interfaces for conversion into global list 
    /// </summary>
    private Dictionary<uint, LoggerInterface> interfaces;

    /// <summary>
    /// Filters for conversion into global list
    /// </summary>
    private Dictionary<uint, IFilter> filter;

    /// <summary>
    /// ECU functions keyed by uint id for resolving references while reading.
    /// </summary>
    private Dictionary<uint, EcuFunction> functions;
    /// <summary>
    /// Load replaces this with a fresh collection just before ReadSignals, so each load starts from
    /// an empty node list.
    /// </summary>
    private Collection<XmlNode> signalNodes;

    /// <summary>
    /// Signals for conversion into global list 
    /// </summary>
    private Dictionary<uint, ISignal> signals;

    /// <summary>
    /// Signalsources for conversion into global list
    /// </summary>
    private Dictionary<uint, ISignalSource> sources;

    /// <summary>
    /// Triggers for conversion into global list
    /// </summary>
    private Dictionary<uint, ITrigger> trigger;
    /// <summary>
    /// Reverse map from each triggerable object to the id of its trigger, filled while reading.
    /// Load passes it to the RTC update, wake-on-CAN and power-off readers, and ResolveTriggerables
    /// uses it after all objects exist.
    /// </summary>
    private Dictionary<ITriggerable, uint> triggerableToTriggerId;

    // Hashtables for faster IXcpChannel object resolve
    private Dictionary<IXcpChannel, uint> xcpChannelToDaqListId;
    private Dictionary<IXcpChannel, uint> xcpChannelToRasterId;
    private Dictionary<uint, XcpDaqList> xcpDaqLists;
    private IList<XcpDaqList> xcpDaqListList;
    /// <summary>
    /// XCP raster objects keyed by uint id; used with the xcpChannelToRasterId and
    /// xcpVariableToRasterId maps during the XCP resolve steps.
    /// </summary>
    private Dictionary<uint, XcpRaster> xcpRaster;

    // Hashtables for faster XCP Variable resolve
    private Dictionary<XcpVariable, uint> xcpVariableToRasterId;
    /// <summary>
    /// Variant of xcpVariableToRasterId that allows one XCP variable to refer to several raster
    /// ids.
    /// </summary>
    private Dictionary<XcpVariable, Collection<uint>> xcpVarToRasterIdList;

    // List mapping IDs to raster objects
    private IList<Raster> rasterList;

    // for module serialization
    private Dictionary<Module, uint> moduleIds; // Module -> id
    private Dictionary<uint, Collection<ISignal>> moduleSignals; // id -> signals in module
    /// <summary>
    /// Running module id shared by the module read and write steps.
    /// </summary>
    private uint moduleId; //global moduleId
    private Dictionary<uint, Collection<ISignal>> deviceSignals;
    private Dictionary<uint, Module> deviceModule;
    /// <summary>
    /// Segment lookup by id. Load creates it just before ReadModules and clears and nulls it right
    /// after ReadDevices, so it holds data only across the module and device phases.
    /// </summary>
    private Dictionary<uint, MemorySegment> idSegment;
    /// <summary>
    /// Write-side counterpart of idSegment. Write creates it before WriteDevices and clears and
    /// nulls it after WriteModules.
    /// </summary>
    private Dictionary<MemorySegment, uint> segmentId;

    /// <summary>
    /// Diagnose devices by id. ReadObd2DiagDevice adds to it with Dictionary.Add, which throws
    /// ArgumentException if the same id appears twice.
    /// </summary>
    private Dictionary<uint, DiagnoseDevice> diagDevDict;

    #endregion Fields 

    #region Constructors

    /// <summary>
    /// Internal constructor, so only code in the same assembly can create instances.
    /// </summary>
    internal XmlConfigStorage() : base()
    {
    }

    #endregion Constructors 

    #region Methods

    // Public Methods

    /// <summary>
    /// Prüfen ob Quelle ein bekanntes Format ist
    /// </summary>
    /// <param name="filePath">zu prüfender Dateipfad</param>
    /// <returns>Flag ob lesbares Format</returns>
    public override bool CanHandle(string filePath)
    {
      // Accepts a file only when the base check finds the root element "Configuration" together
      // with CurrentVersionText.
      return CanHandle(filePath,
                        "Configuration",
                        CurrentVersionText);
    }

    /// <summary>
    /// Flag, ob Stream unterstützt wird oder nicht
    /// </summary>
    /// <param name="stream">Stream mit Quell-Daten</param>
    /// <param name="fileName">Dateiname</param>
    /// <returns>Flag ob lesbares Format</returns>
    public override bool CanHandle(Stream stream,
                             string fileName)
    {
      // Stream variant of the same check, using the same root name and version text.
      return CanHandle(stream,
                      fileName,
                      "Configuration",
                      CurrentVersionText);
    }

    /// <summary>
    /// Einlesen der Konfiguration
    /// </summary>
    /// <returns>gelesene Konfiguration</returns>
    public RecordingConfiguration Load()
    {
      // Each local stays null until the matching child element is found. A list that is missing
      // from the file skips its whole phase.
      XmlNode triggersNode = null;
      XmlNode interfacesNode = null;

      XmlNode sources = null;
      XmlNode hardware = null;

      XmlNode signalsNode = null;
      XmlNode conditionsNode = null;
      XmlNode filterNode = null;
      XmlNode groupsNode = null;
      XmlNode seriesNode = null;
      XmlNode outputsNode = null;
      XmlNode sendGroupsNode=null;
      XmlNode modulesNode = null;
      XmlNode autoWakeNode = null;

      // Load needs either a file location or a stream location. Write, by contrast, accepts only
      // Location.
      if (null == Location && null == StreamLocation)
      {
        throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
      }

      // A document without a root element gives a null result rather than an empty configuration.
      XmlNode configurationNode = Xml.DocumentElement;
      if (null == configurationNode)
      {
        return null;
      }

      RecordingConfiguration configuration = new RecordingConfiguration();
      // Reset here and overwritten at the very end with the incompatibleChanges field, which the
      // read steps can set.
      configuration.IncompatibleChanges = false;

      InitializeReadDictionaries();

      // A configuration read from a stream has no path, so its FileName becomes the literal
      // "Stream".
      configuration.FileName = Location != null ? Location.ToString() : "Stream";
      configuration.Name = GetAttribute(configurationNode,
                                        "name");
      // Set before the file's own version is read. 880 is also the highest version that Write
      // passes to SetMinFileVersion in this file.
      configuration.FileVersionStandard.VersionInt = 880;
      configuration.FileVersion = GetVersionAttribute(configurationNode,
                                                      "fileVersion");
      configuration.Comment = GetAttribute(configurationNode,
                                           "comment");
      configuration.FollowUpTime = GetUnsignedAttribute(configurationNode,
                                               "followupTime");
      configuration.StartDelay = GetUnsignedAttribute(configurationNode,
                                             "startDelay");
      configuration.WakeOnK15 = GetUnsignedAttribute(configurationNode,
                                                      "wakeOnKl15");
      configuration.IgtMinTime = GetUnsignedAttribute(configurationNode,
                                                            "igtMinTime");
      configuration.StartDelayBehavior = GetUnsignedAttribute(configurationNode,
                                                      "sdbhv");
      configuration.PowerEnable = XmlBasicStorage.GetBooleanAttribute(configurationNode, "pwrEna");

      // A malformed guid attribute raises FormatException; it is swallowed so that Guid keeps its
      // previous value and loading goes on. Guid3 is handled the same way below.
      try
      {
        configuration.Guid = new Guid(GetAttribute(configurationNode,
                                                  "guid"));
      }
      catch (FormatException)
      {
      }

      try
      {
        configuration.Guid3 = new Guid(GetAttribute(configurationNode,
                                                    "guid3"));
      }
      catch (FormatException)
      {
      }

      // Element names are compared case-sensitively and unknown names are ignored. If a name
      // appears twice, the later element overwrites the earlier one, so only the last list of each
      // kind is read.
      foreach (XmlNode childNode in configurationNode.ChildNodes)
      {
        if ("TriggerList" == childNode.Name)
        {
          triggersNode = childNode;
        }
        else if ("InterfaceList" == childNode.Name)
        {
          interfacesNode = childNode;
        }
        else if ("SignalSourceList" == childNode.Name)
        {
          sources = childNode;
        }
        else if ("DeviceList" == childNode.Name)
        {
          hardware = childNode;
        }
        else if ("SignalList" == childNode.Name)
        {
          signalsNode = childNode;
        }
        else if ("ConditionList" == childNode.Name)
        {
          conditionsNode = childNode;
        }
        else if ("FilterList" == childNode.Name)
        {
          filterNode = childNode;
        }
        else if ("GroupList" == childNode.Name)
        {
          groupsNode = childNode;
        }
        else if ("SeriesList" == childNode.Name)
        {
          seriesNode = childNode;
        }
        else if ("OutputList" == childNode.Name)
        {
          outputsNode = childNode;
        }
        else if (childNode.Name == "SendGroups")
        {
          sendGroupsNode = childNode;
        }
        else if (childNode.Name == "ModuleList")
        {
          modulesNode = childNode;
        }
        else if (childNode.Name == "AutoWake")
        {
          autoWakeNode = childNode;
        }
      }

      #region read signal source
      // The name decoration definition is read into the configuration before the sources that use
      // it.
      if (null != sources)
      {
        XmlSerializeSignalNameDecoration.ReadDecorationDef(sources, configuration.SignalNameDecorationDef);
        ReadSignalSources(sources.ChildNodes, configuration);
      }
      #endregion

      #region Phase 1: read signals
      if (null != signalsNode)
      {
        // collect nodes in this collection
        // read after interfaces and hardware.
        this.signalNodes = new Collection<XmlNode>();
        // Signal elements are read and then reread straight away, both before modules, interfaces
        // and devices are loaded.
        ReadSignals(signalsNode.ChildNodes, configuration);
        RereadSignals(configuration);
      }
      #endregion

      // Created fresh so that ReadModules and ReadDevices share segment lookups by id.
      idSegment = new Dictionary<uint, MemorySegment>();
      #region modules
      if (modulesNode != null)
      {
        ReadModules(modulesNode.ChildNodes);
      }
      #endregion

      #region Phase 2: Read hardware
      if (null != interfacesNode)
      {
        ReadInterfaces(interfacesNode.ChildNodes,
                       configuration);
      }

      if (null != hardware)
      {
        this.ReadDevices(hardware.ChildNodes,
                        configuration);
      }
      #endregion
      // Segment ids are needed only between modules and devices, so the map is dropped here.
      this.idSegment.Clear();
      this.idSegment = null;

      #region Phase 3: read filter
      if (null != filterNode)
      {
        // filter can not be referenced from anywhere
        // that's why they are independant of order
        ReadFilter(filterNode.ChildNodes,
                   configuration);
      }
      #endregion

      #region Read Series
      // Series are read after devices and filters and before conditions and triggers.
      if (null != seriesNode)
      {
        ReadAllSerieses(seriesNode.ChildNodes,
                              configuration);
      }
      #endregion

      #region Phase 4: read conditions
      if (null != conditionsNode)
      {
        ReadConditions(conditionsNode.ChildNodes,
                       configuration);
      }
      #endregion

      #region Phase 5: read trigger
      // Triggers must be read before groups and outputs, because ReadOutputs looks up its input
      // trigger in the trigger dictionary by id.
      if (null != triggersNode)
      {
        ReadTrigger(triggersNode.ChildNodes,
                    configuration);
      }
      #endregion

      #region Phase 6: Create group list and output list
      if (null != groupsNode)
      {
        this.ReadGroups(groupsNode.ChildNodes, configuration);
        // The orderedChg flag is read from the GroupList element itself, not from its children.
        configuration.HasOrderedChannels = GetBooleanAttribute(groupsNode, "orderedChg");
      }
      #endregion

      #region Phase 7: Create output list
      if (null != outputsNode)
      {
        ReadOutputs(outputsNode.ChildNodes,
                    configuration);
      }
      #endregion

      #region Phase 8: Create send group list
      if (null != sendGroupsNode)
      {
        ReadSendGroups(sendGroupsNode.ChildNodes,
                    configuration);
      }
      #endregion

      #region Phase 9: Auto WakeOnCAN / Failure
      if (null != autoWakeNode)
      {
        this.ReadAutoWake(autoWakeNode, configuration);
      }
      #endregion

      #region Phase 10: read global RTC_UPDATE settings
      // The RTC update reader needs both the interfaces and the triggerable map, so it runs after
      // every list phase.
      configuration.RtcUpdate = XmlSerializeRtcUpdate.ReadRtcUpdate(configurationNode, interfaces, triggerableToTriggerId);
      #endregion

      XmlSerializeDisplayGroups.ReadDisplayGroups(configurationNode, configuration);

      configuration.WakeOnCan = XmlSerializeWakeOnCan.ReadWakeOnCan(configurationNode, triggerableToTriggerId);
      configuration.PowerOff = XmlSerializePowerOff.ReadPowerOff(configurationNode, triggerableToTriggerId);

      // The association steps run only after every object has been read, and ClearReadLists
      // follows them because they rely on the read dictionaries.
      ResolveChannelDaqAssociation();
      ResolveCcpDeviceTriggerAssociation();
      ResolveXcpChannelAssociations();
      ResolveXcpVariableAssociations();
      ResolveTriggerables();
      ClearReadLists();
      configuration.IncompatibleChanges = incompatibleChanges;
      return configuration;
    }

    /// <summary>
    /// Schreiben der Konfiguration
    /// </summary>
    /// <param name="config">zu schreibende Konfiguration</param>
    /// <returns>Schreib-Erfolg</returns>
    public bool Write(RecordingConfiguration config)
    {
      // Becomes false only when saving throws IOException; any other exception propagates to the
      // caller.
      bool result = true;

      if (null == Location)
      {
        throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
      }

      // A storage that has never loaded anything gets a new document. RemoveAll then drops earlier
      // content, so a reused instance does not append to an old tree.
      if (null == Xml)
      {
        Xml = new XmlDocument();
      }

      InitializeWriteDictionaries();

      Xml.RemoveAll();

      XmlNode configurationNode = Xml.CreateElement("Configuration");
      Xml.AppendChild(configurationNode);

      // This is the latest file version, it will be increased if 
      // the configuration contains something that requires a higher version
      config.FileVersion.VersionInt = 512;
      // Both the configuration and the storage start at version 512. A later feature call passes
      // the version it needs; for example, display groups plus a wake-on-CAN with NoMessageLost
      // lead to calls with 816, 768 and 832.
      this.Version.VersionInt = 512;

      // Triggers, filters and signals are written first. The signal values are copied into a new
      // collection for the writer.
      WriteTrigger(configurationNode, config.Trigger);

      WriteFilter(configurationNode, config.Filter);

      WriteSignals(configurationNode, new Collection<ISignal>(config.Signals.Values));

      // Segment ids are assigned while devices are written, then used by WriteModules, and
      // discarded after that.
      this.segmentId = new Dictionary<MemorySegment, uint>();
      this.WriteDevices(configurationNode, config.Devices);

      // write hardware before sources for source bindings
      WriteSources(configurationNode, config.SignalSources, config.SignalNameDecorationDef);

      WriteModules(configurationNode, this.moduleIds, config);
      this.segmentId.Clear();
      this.segmentId = null;

      WriteInterfaces(configurationNode, config.Interfaces);

      WriteConditions(configurationNode, config.Conditions);

      WriteGroups(configurationNode, config.Groups, config.HasOrderedChannels);
      
      WriteSeries(configurationNode, config.Series);

      WriteOutputs(configurationNode, config.Outputs);

      WriteSendGroups(configurationNode, config.SendGroups);

      // Runs after the send groups, before the auto-wake, RTC update, display group, wake-on-CAN
      // and power-off sections are written.
      ClearWriteLists();

      // /AutoWakeOnCAN or /AutoFailureAction
      WriteAutoWake(configurationNode, config.AutoWake);

      // RTC_Update
      XmlSerializeRtcUpdate.WriteRtcUpdate(configurationNode, config.RtcUpdate as RtcUpdate);

      // Each of these writers reports whether it wrote anything, and only then is the minimum
      // version raised for that feature.
      if (XmlSerializeDisplayGroups.WriteDisplayGroups(configurationNode, config))
      {
        // Display group
        SetMinFileVersion(816);
      }

      if (XmlSerializeWakeOnCan.WriteWakeOnCan(configurationNode, config.WakeOnCan as WakeOnCan))
      {
        SetMinFileVersion(768);
        // NoMessageLost needs a higher version (832) than wake-on-CAN itself (768).
        if (config.WakeOnCan != null && config.WakeOnCan.NoMessageLost)
        {
          SetMinFileVersion(832);
        }
      }

      if (XmlSerializePowerOff.WritePowerOff(configurationNode, config.PowerOff as PowerOff))
      {
        SetMinFileVersion(768);
      }

      // Called after every SetMinFileVersion call, so the root attributes are written once all
      // version requirements are known.
      WriteAttributes(configurationNode, config);

      try
      {
        base.Write();
      }
      catch (IOException)
      {
        result = false;
      }

      return result;
    }
    #region write

    /// <summary>
    /// Schreibe PDU-QElement
    /// </summary>
    /// <param name="node">QElement-Knoten</param>
    /// <param name="pdu">zu schreibendes PDU</param>
    private void WritePduSeries(XmlNode node, Pdu pdu)
    {
      // Writes the PDU attributes onto an existing element: its container id, header type, offset,
      // payload length and secured flag. Any PDU written this way requests file version 800.
      SetMinFileVersion(800);

      AddAttribute(node, "super", pdu.ContainedBy.Id);
      AddAttribute(node, "hdr", (long)pdu.HeaderType);
      // The header id is written only when a header exists; for NoHeader the attribute is left
      // out.
      if (pdu.HeaderType != ePduHeaderType.NoHeader)
      {
        AddAttribute(node, "hdrId", pdu.HeaderId);
      }

      AddAttribute(node, "offs", (long)pdu.Offset);
      AddAttribute(node, "pduLen", pdu.PayloadLength);
      AddAttribute(node, "sec", pdu.Secured);
    }

    /// <summary>
    /// Schreibe Frame-QElement
    /// </summary>
    /// <param name="node">QElement-Knoten</param>
    /// <param name="frame">zu schreibender Frame</param>
    private void WriteFrameSeries(XmlNode node, IArFrame frame)
    {
      // Frames request version 800. The owning device id is always written; what follows depends
      // on the frame type.
      SetMinFileVersion(800);

      AddAttribute(node, "owned", frame.OwningDevice.Id);

      CanFrame canFrame = frame as CanFrame;
      // A CAN frame is written as a CAN message and the method returns. An Ethernet frame gets
      // "Orig" and "Targ" child elements. Any other frame type gets only the "owned" attribute.
      if (canFrame != null)
      {
        this.WriteCanMessage(node, canFrame);
        return;
      }
      
      EthernetFrame ethFrame = frame as EthernetFrame;
      if (ethFrame != null)
      {
        XmlNode xOrig = node.OwnerDocument.CreateElement("Orig");
        node.AppendChild(xOrig);
        this.WriteEthFrameEndpointList(xOrig, ethFrame.OrigEndpts);

        XmlNode xTarg = node.OwnerDocument.CreateElement("Targ");
        node.AppendChild(xTarg);
        this.WriteEthFrameEndpointList(xTarg, ethFrame.TargEndpts);
      }
    }

    /// <summary>
    /// Adds one "EndPt" element per endpoint, holding its address, port and IP protocol as an
    /// unsigned number; an empty list leaves the parent element without children.
    /// </summary>
    private void WriteEthFrameEndpointList(XmlNode node, IList<EthEndpoint> eplist)
    {
      foreach (EthEndpoint ep in eplist)
      {
        XmlNode epNode = node.OwnerDocument.CreateElement("EndPt");
        node.AppendChild(epNode);
        AddAttribute(epNode, "addr", ep.IpAddr);
        AddAttribute(epNode, "port", ep.Port);
        AddAttribute(epNode, "prot", (uint)ep.IpProtocol);
      }
    }
    /// <summary>
    /// Schreibe PGN-QElement
    /// </summary>
    /// <param name="node">QElement-Knoten</param>
    /// <param name="series">zu schreibende PGN</param>
    private void WriteParameterSeries(XmlNode node, ParameterGroup series)
    {
      // A CAN FD parameter group requests version 880, and any other parameter group requests 576.
      SetMinFileVersion(series.IsCanFd ? (ushort) 880 :
                                        (ushort) 576);

      WriteCanMessage(node, series);

      AddAttribute(node, "length", series.Length);
    }

    /// <summary>
    /// Schreibe Ausgaenge (OutputList)
    /// </summary>
    /// <param name="root">Konfigurations-Knoten</param>
    /// <param name="outputs">zu schreibende Ausgaenge</param>
    private void WriteOutputs(XmlNode root, SortedList<uint, LoggerOutput> outputs)
    {
      // The OutputList element is added even when there are no outputs. The interface and trigger
      // ids are written only for references that are set.
      XmlNode node = root.OwnerDocument.CreateElement("OutputList");
      root.AppendChild(node);

      foreach (LoggerOutput output in outputs.Values)
      {
        XmlNode outputNode = root.OwnerDocument.CreateElement("Output");
        node.AppendChild(outputNode);

        AddAttribute(outputNode, "id", output.Id);
        AddAttribute(outputNode, "name", output.Name);
        AddAttribute(outputNode, "comment", output.Comment);
        AddAttribute(outputNode, "active", output.Active);
        if (null != output.Output)
        {
          AddAttribute(outputNode, "interface", output.Output.Id);
        }
        if (null != output.Input)
        {
          AddAttribute(outputNode, "trigger", output.Input.Id);
        }
      }
    }
    #endregion

    #region read

    /// <summary>
    /// Lese Ausgaenge (OutputList), nach Schnittstellen und Triggern
    /// </summary>
    /// <param name="outputs">Output-Knoten</param>
    /// <param name="configuration">Konfiguration</param>
    private void ReadOutputs(XmlNodeList outputs, RecordingConfiguration configuration)
    {
      // Needs interfaces and triggers to be read already. Elements not named "Output" are skipped.
      foreach (XmlNode node in outputs)
      {
        if ("Output" != node.Name)
        {
          continue;
        }

        uint interfaceId = GetUnsignedAttribute(node, "interface");
        // An output whose interface id is not known is reported through OnError and dropped, so
        // the configuration loads without it.
        if (!interfaces.ContainsKey(interfaceId))
        {
          // This is a configuration error
          OnError(String.Format(System.Globalization.CultureInfo.CurrentCulture,
            "The interface {0} of output {1} was not found. The output will not be present. " +
            "Please check and adept your configuration.", interfaceId, GetAttribute(node, "name")));
          continue;
        }

        LoggerOutput output = new LoggerOutput();
        output.Id = GetUnsignedAttribute(node, "id");
        output.Name = GetAttribute(node, "name");
        output.Comment = GetAttribute(node, "comment");
        output.Active = GetBooleanAttribute(node, "active");
        output.Output = interfaces[interfaceId];

        uint triggerId = GetUnsignedAttribute(node, "trigger");
        // The trigger is optional. An unknown id leaves Input unset and raises no error, unlike a
        // missing interface.
        if (trigger.ContainsKey(triggerId))
        {
          output.Input = trigger[triggerId];
        }

        configuration.AddOutput(output);
      }
    }

    /// <summary>
    /// Mask and value are read as unsigned attributes into a new filter.
    /// </summary>
    private static IFilter ReadMaskValueFilter(XmlNode node)
    {
      MaskValueFilter result = new MaskValueFilter();

      result.Mask = GetUnsignedAttribute(node, "mask");
      result.Value = GetUnsignedAttribute(node, "value");

      return result;
    }

    private static IFilter ReadRangeFilter(XmlNode node)
    {
      RangeFilter result = new RangeFilter();

      result.Max = GetUnsignedAttribute(node, "max");
      result.Min = GetUnsignedAttribute(node, "min");

      return result;
    }

    /// <summary>
    /// A system message filter holds a message type together with a min/max range.
    /// </summary>
    private static IFilter ReadSysMsgFilter(XmlNode node)
    {
      SysMsgFilter result = new SysMsgFilter();

      result.SysMsgType = GetUnsignedAttribute(node, "sysMsgType");

      result.Max = GetUnsignedAttribute(node, "max");
      result.Min = GetUnsignedAttribute(node, "min");

      return result;
    }

    /// <summary>
    /// Returns null for a null node; otherwise every CAN error flag is read as a boolean attribute.
    /// </summary>
    private static IFilter ReadStatusFilter(XmlNode node)
    {
      StatusFilter result = null;

      if(node!=null)
      {
        result = new StatusFilter();

        result.AckError = GetBooleanAttribute(node, "ackError");
        result.Bit0Error = GetBooleanAttribute(node, "bit0Error");
        result.Bit1Error = GetBooleanAttribute(node, "bit1Error");
        result.BusOff = GetBooleanAttribute(node, "busOff");
        result.BusWarning = GetBooleanAttribute(node, "busWarning");
        result.CrcError = GetBooleanAttribute(node, "crcError");
        result.FormError = GetBooleanAttribute(node, "formError");
        result.StuffErrror = GetBooleanAttribute(node, "stuffError");
      }

      return result;
    }

    /// <summary>
    /// Fills the source range and flags shared by both parameter group filter kinds.
    /// ReadPGSourceFilter uses only these, while ReadPGRangeFilter adds destination and PGN ranges.
    /// </summary>
    private static void ReadPGFilter(XmlNode node, PGFilter filter)
    {
      filter.Source = GetSignedAttribute(node, "source");
      filter.SourceLast = GetSignedAttribute(node, "sourceLast");
      filter.SpecificSource = GetBooleanAttribute(node, "specificSource");
      filter.TransportProtocol = GetBooleanAttribute(node, "transport");
    }

    private static IFilter ReadPGSourceFilter(XmlNode node)
    {
      PGSourceFilter result = new PGSourceFilter();
      ReadPGFilter(node, result);

      return result;
    }

    private static IFilter ReadPGRangeFilter(XmlNode node)
    {
      PGRangeFilter result = new PGRangeFilter();
      ReadPGFilter(node, result);

      result.Destination = GetSignedAttribute(node, "destination");
      result.DestinationLast = GetSignedAttribute(node, "destinationLast");
      result.Pgn = GetSignedAttribute(node, "pgn");
      result.PgnLast = GetSignedAttribute(node, "pgnLast");
      result.SpecificDestination = GetBooleanAttribute(node, "specificDestination");
      result.SpecificPgn = GetBooleanAttribute(node, "specificPgn");

      return result;
    }

    /// <summary>
    /// Reads every Entry under every "Table" child. Verbal tables keep the Output value as a
    /// string, other tables parse it as a double. For example, an Entry with Input 1 and Output
    /// "Off" in a verbal table adds (1.0, "Off").
    /// </summary>
    private static IFunction ReadTable(XmlNode root)
    {
      Table newFunction = new Table();
      newFunction.Interpolated = GetBooleanAttribute(root, "interpolated");
      newFunction.Verbal = GetBooleanAttribute(root, "verbal");

      foreach (XmlNode shell in root.ChildNodes)
      {
        if ("Table" == shell.Name)
        {
          // Read every single entry
          foreach (XmlNode node in shell.ChildNodes)
          {
            if ("Entry" == node.Name)
            {
              double input = 0;
              Object output = null;

              foreach (XmlNode child in node.ChildNodes)
              {
                if ("Input" == child.Name)
                {
                  input = GetFloatingAttribute(child, "value");
                }
                else if ("Output" == child.Name)
                {
                  if (newFunction.Verbal)
                  {
                    output = GetAttribute(child, "value");
                  }
                  else
                  {
                    output = GetFloatingAttribute(child, "value");
                  }
                }
              }

              // An entry without an Output child is skipped. A missing Input child leaves the
              // input at 0.
              if (null != output)
              {
                newFunction.Add(input, output);
              }
            }
          }
        }
      }
      return newFunction;
    }

    /// <summary>
    /// Like ReadTable, but each entry has Lower and Upper bounds, which default to 0 when missing,
    /// and a string output. Entries without an Output are skipped.
    /// </summary>
    private static IFunction ReadTableRange(XmlNode root)
    {
      TableRange newFunction = new TableRange();

      foreach (XmlNode shell in root.ChildNodes)
      {
        if ("Table" == shell.Name)
        {
          // Read every single entry
          foreach (XmlNode node in shell.ChildNodes)
          {
            if ("Entry" == node.Name)
            {
              double lower = 0;
              double upper = 0;
              string output = null;

              foreach (XmlNode child in node.ChildNodes)
              {
                if ("Lower" == child.Name)
                {
                  lower = GetFloatingAttribute(child, "value");
                }
                else if ("Upper" == child.Name)
                {
                  upper = GetFloatingAttribute(child, "value");
                }
                else if ("Output" == child.Name)
                {
                  output = GetAttribute(child, "value");
                }
              }

              if (null != output)
              {
                newFunction.Add(lower, upper, output);
              }
            }
          }
        }
      }
      return newFunction;
    }

    /// <summary>
    /// Linear conversion: factor and offset are read as floating-point attributes.
    /// </summary>
    private static IFunction ReadFactorOffset(XmlNode node)
    {
      FactorOffset result = new FactorOffset();

      result.Factor = GetFloatingAttribute(node, "factor");
      result.Offset = GetFloatingAttribute(node, "offset");

      return result;
    }

    /// <summary>
    /// Adds each "HardwareInterface" child to the device. Children that ReadInterface cannot turn
    /// into an interface (null result) are left out.
    /// </summary>
    private static void ReadInterfaces(XmlNodeList ifaces,
                                       IMeasureDevice device)
    {
      foreach (XmlNode child in ifaces)
      {
        if ("HardwareInterface" == child.Name)
        {
          IInterface iface = ReadInterface(child);
          if (null != iface)
          {
            device.AddInterface(iface);
          }
        }
      }
    }

    /// <summary>
    /// Every child node is read, whatever its name. The command value is cast to byte, so only its
    /// low 8 bits remain; for example, 300 becomes 44.
    /// </summary>
    private static void ReadOptionalCommands(XmlNodeList commands,
                                             CcpDevice device)
    {
      foreach (XmlNode child in commands)
      {
        device.AddOptionalCommand((byte)GetUnsignedAttribute(child, "command"));
      }
    }

    /// <summary>
    /// Matches the type text against the trigger class names. Text that matches none of the six
    /// names gives null.
    /// </summary>
    private static ITrigger CreateTrigger(string type)
    {
      ITrigger result = null;

      if (type == typeof(FlipFlopTrigger).Name)
      {
        result = new FlipFlopTrigger();
      }
      else if (type == typeof(AlwaysOffTrigger).Name)
      {
        result = new AlwaysOffTrigger();
      }
      else if (type == typeof(AlwaysOnTrigger).Name)
      {
        result = new AlwaysOnTrigger();
      }
      else if (type == typeof(GatedTrigger).Name)
      {
        result = new GatedTrigger();
      }
      else if (type == typeof(StartOnlyTrigger).Name)
      {
        result = new StartOnlyTrigger();
      }
      else if (type == typeof(StopOnlyTrigger).Name)
      {
        result = new StopOnlyTrigger();
      }

      return result;
    }

    /// <summary>
    /// An empty min or max array falls back to the default range that the signal type reports for
    /// its data type and size, so SetRange always gets both limits.
    /// </summary>
    private static SignalType ReadSignalType(XmlNode node)
    {
      SignalType result = new SignalType((SignalBaseType)GetUnsignedAttribute(node, "dataType"));
      result.DataSize = GetUnsignedAttribute(node, "dataSize");
      
      byte[] min = GetArrayAttribute(node, "min");
      byte[] max = GetArrayAttribute(node, "max");
      
      if(0==min.Length)
      {
        min = result.GetMin();
      }

      if(0==max.Length)
      {
        max = result.GetMax();
      }

      result.SetRange(min, max);
      return result;
    }

    /// <summary>
    /// Only checks that the node exists; no attributes are read for a CAN device. ReadSystemDevice
    /// below does the same.
    /// </summary>
    private static IMeasureDevice ReadCanDevice(XmlNode node)
    {
      CanDevice result = null;
      
      if(null!=node)
      {
        result = new CanDevice();
      }
      return result;
    }

    private static IMeasureDevice ReadSystemDevice(XmlNode node)
    {
      SystemDevice result = null;
      
      if (null != node)
      {
        result = new SystemDevice();
      }
      
      return result;
    }

    /// <summary>
    /// The device is registered under its id before its services are read. A Service element
    /// without a "sid" attribute gets -1 and is skipped.
    /// </summary>
    private IMeasureDevice ReadObd2DiagDevice(XmlNode node, uint id)
    {
      Obd2DiagDevice result = null;
      if(null != node)
      {
        result = new Obd2DiagDevice();
        this.diagDevDict.Add(id, result);

        result.Address = GetAttribute(node, "ecuAddr", 0);
        XmlNode services = FindSubNode(node, "Services");
        if (null != services && services.ChildNodes.Count > 0)
        {
          foreach (XmlNode serviceNode in services.ChildNodes)
          {
            if (serviceNode.Name == "Service")
            {
              int serviceID = GetAttribute(serviceNode, "sid", -1);
              string description = GetAttribute(serviceNode, "description", String.Empty);

              if (serviceID != -1)
              {
                Obd2DiagService newService = new Obd2DiagService();
                newService.Description = description;
                newService.SID = serviceID;
                newService.Device = (Obd2DiagDevice)result;

                ((Obd2DiagDevice)result).Services.Add(serviceID, newService);
              }
            }
          }
        }

      }

      return result;
    }

    /// <summary>
    /// Compares the type text with the BaseType names. Constant has no range, Decimal reads double
    /// limits, Integer reads long limits, Unsigned reads ulong limits, and any other text gives
    /// null.
    /// </summary>
    private static VelmerixValueType ReadValueType(XmlNode node)
    {
      VelmerixValueType result;
      string type = GetAttribute(node, "type");

      if (type == BaseType.Constant.ToString())
      {
        result = new VelmerixValueType(BaseType.Constant);
      }
      else if (type == BaseType.Decimal.ToString())
      {
        result = new VelmerixValueType(BaseType.Decimal);
        result.Max = GetFloatingAttribute(node, "max");
        result.Min = GetFloatingAttribute(node, "min");
      }
      else if (BaseType.Integer.ToString() == type)
      {
        result = new VelmerixValueType(BaseType.Integer);
        result.Max = GetLongAttribute(node, "max");
        result.Min = GetLongAttribute(node, "min");
      }
      else if (BaseType.Unsigned.ToString() == type)
      {
        result = new VelmerixValueType(BaseType.Unsigned);
        result.Max = GetULongAttribute(node, "max");
        result.Min = GetULongAttribute(node, "min");
      }
      else
      {
        result = null;
      }

      return result;
    }

    /// <summary>
    /// Converts each child node into a trouble code and appends it to the given collection.
    /// </summary>
    private static void ReadTroubleCodes(XmlNode node, Collection<DiagnosticTroubleCode> codes)
    {
      foreach (XmlNode child in node.ChildNodes)
      {
        DiagnosticTroubleCode code = ReadCode(child);

        if (null != code)
        {
          codes.Add(code);
        }
      }
    }

    /// <summary>
    /// Maps the file's attribute names onto the code: "errorValue" becomes Fmi and "errorCycles"
    /// becomes OccurrenceCounter.
    /// </summary>
    private static DiagnosticTroubleCode ReadCode(XmlNode node)
    {
      return new DiagnosticTroubleCode()
      {
        Comment = GetAttribute(node, "comment"),
        Fmi = GetUnsignedAttribute(node, "errorValue"),
        Name = GetAttribute(node, "name"),
        OccurrenceCounter = GetUnsignedAttribute(node, "errorCycles"),
        Spn = GetSignedAttribute(node, "spn")
      };
    }

    /// <summary>
    /// Reads an unsigned min/max pair into a new NumberRange.
    /// </summary>
    private static NumberRange ReadRange(XmlNode node)
    {
      NumberRange result = new NumberRange();

      result.Min = XmlBasicStorage.GetUnsignedAttribute(node, "min");
      result.Max = XmlBasicStorage.GetUnsignedAttribute(node, "max");

      return result;
    }
    #endregion
    #endregion Methods 
  }
}
