/*
 * Serializes a recording configuration and its protocol model objects into XML attributes and
 * child elements on nodes the caller has already created. Each WriteAttributes overload copies one
 * model type's properties onto a node through AddAttribute or hand-built XmlAttribute objects. The
 * list writers (groups, series, filters, signals) append a container element with one child per
 * item, and most items are referred to only by identifier. Rasters share the instance field
 * rasterList: GetRasterId hands out ids in the order rasters are first met, so XcpRaster and
 * XcpDaqList nodes agree on the numbers. Several writers call SetMinFileVersion with a version
 * constant whenever they emit features such as packed mode, asynchronous channels or ordered
 * channel groups.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;

using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals;
using DE.Velmerix.UniConf.Base.Model.SendGroups;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
  public partial class XmlConfigStorage : XmlBasicStorage
  {
    /// <summary>
    /// Writes the root attributes of a recording. Saving also changes the config itself, because an
    /// empty Guid or Guid3 is replaced with a new random value before it is written. Later saves
    /// therefore keep the same ids.
    /// </summary>
    private void WriteAttributes(XmlNode node, RecordingConfiguration config)
    {
      XmlAttribute a = node.OwnerDocument.CreateAttribute("fileVersion");
      // A positive IgtMinTime needs at least file version 768. The call comes before Version is
      // compared and read below, so any change it makes to Version is included in the fileVersion
      // written here.
      if(config.IgtMinTime > 0)
      {
        SetMinFileVersion(768);
      }
      // The higher of the config's own version and the storage Version is written, compared by
      // VersionInt. A config that already carries a newer version keeps its string and is not
      // lowered. On equal values the else branch writes Version's string.
      if(config.FileVersion.VersionInt > Version.VersionInt)
      {
        a.Value = config.FileVersion.VersionString;
      }
      else
      {
        a.Value = Version.VersionString;
      }
      node.Attributes.Append(a);

      a = node.OwnerDocument.CreateAttribute("name");
      a.Value = config.Name;
      node.Attributes.Append(a);

      AddAttribute(node, "comment", config.Comment);

      a = node.OwnerDocument.CreateAttribute("followupTime");
      // InvariantCulture keeps the number text the same whatever the current thread culture is.
      a.Value = config.FollowUpTime.ToString(CultureInfo.InvariantCulture);
      node.Attributes.Append(a);

      a = node.OwnerDocument.CreateAttribute("startDelay");
      a.Value = config.StartDelay.ToString(CultureInfo.InvariantCulture);
      node.Attributes.Append(a);

      // These three settings are written only when they are positive or true. Configs that don't
      // use them get no extra attributes.
      if(config.IgtMinTime > 0)
        AddAttribute(node, "igtMinTime", config.IgtMinTime);
      if(config.StartDelayBehavior > 0)
        AddAttribute(node, "sdbhv", config.StartDelayBehavior);
      if(config.PowerEnable)
        AddAttribute(node, "pwrEna", config.PowerEnable);

      a = node.OwnerDocument.CreateAttribute("wakeOnKl15");
      a.Value = config.WakeOnK15.ToString(CultureInfo.InvariantCulture);
      node.Attributes.Append(a);

      // Ids are created lazily on the first save and stored back into config. A config that is
      // saved again writes the same guid and guid3 values.
      if(config.Guid == Guid.Empty)
      {
        config.Guid = Guid.NewGuid();
      }
      if(config.Guid3 == Guid.Empty)
      {
        config.Guid3 = Guid.NewGuid();
      }

      AddAttribute(node, "guid", config.Guid.ToString());
      AddAttribute(node, "guid3", config.Guid3.ToString());
    }

    /// <summary>
    /// Returns the raster's index in rasterList, appending the raster on its first request.
    /// Starting from an empty list, raster A gets 0 and raster B gets 1, and asking for A again
    /// returns 0. IndexOf matches by the raster type's Equals, so two rasters that compare equal
    /// share one id.
    /// </summary>
    private int GetRasterId(Raster raster)
    {
      int index = this.rasterList.IndexOf(raster);
      if(index == -1)
      {
        index = this.rasterList.Count;
        this.rasterList.Add(raster);
      }

      return index;
    }

    /// <summary>
    /// Each nullable CAN timing value is written only when it is set. The canFd and version
    /// attributes are always written. The CAN FD values are written whenever they are set, whatever
    /// HasCanFd says, but canFdBrs needs both CFD_Brs and HasCanFd. A classic CAN config with the
    /// BRS flag set therefore stores no canFdBrs.
    /// </summary>
    private void WriteAttributes(XmlNode node, XcpOnCan can)
    {
      if(can.Baudrate != null)
        AddAttribute(node, "baudrate", can.Baudrate.Value);

      if(can.BroadcastId != null)
        AddAttribute(node, "broadcast", can.BroadcastId.Value);

      if(can.BtlCycles != null)
        AddAttribute(node, "btlCycles", can.BtlCycles.Value);

      if(can.MasterId != null)
        AddAttribute(node, "master", can.MasterId.Value);

      if(can.SamplePoint != null)
        AddAttribute(node, "samplePoint", can.SamplePoint.Value);

      if(can.SampleRate != null)
        AddAttribute(node, "samplesPerBit", can.SampleRate.Value);

      if(can.Sjw != null)
        AddAttribute(node, "sjw", can.Sjw.Value);

      if(can.SlaveId != null)
        AddAttribute(node, "slave", can.SlaveId.Value);

      if(can.MaxDlcRequired != null)
        AddAttribute(node, "maxDlc", can.MaxDlcRequired.Value);
      if(can.MaxBusLoad != null)
        AddAttribute(node, "maxBl", can.MaxBusLoad.Value);

      AddAttribute(node, "canFd", can.HasCanFd);
      if(can.CFD_Brs && can.HasCanFd)
        AddAttribute(node, "canFdBrs", true);
      if(can.CFD_MaxDlc != null)
        AddAttribute(node, "maxDlcFd", can.CFD_MaxDlc.Value);
      if(can.CFD_Baudrate != null)
        AddAttribute(node, "baudrateFd", can.CFD_Baudrate.Value);
      if(can.CFD_SamplePoint != null)
        AddAttribute(node, "samplePointFd", can.CFD_SamplePoint.Value);
      if(can.CFD_SecondarySamplePoint != null)
        AddAttribute(node, "ssp", can.CFD_SecondarySamplePoint.Value);
      if(can.CFD_BtlCycles != null)
        AddAttribute(node, "btlCyclesFd", can.CFD_BtlCycles.Value);
      if(can.CFD_Sjw != null)
        AddAttribute(node, "sjwFd", can.CFD_Sjw.Value);
      if(can.CFD_MaxDlcRequired != null)
        AddAttribute(node, "maxDlcReqFd", can.CFD_MaxDlcRequired.Value);
      if(can.CFD_TdcOn != null)
        AddAttribute(node, "tdcFd", can.CFD_TdcOn.Value);

      AddAttribute(node, "version", can.Version);
    }

    /// <summary>
    /// All five Ethernet transport settings are written without any condition.
    /// </summary>
    private void WriteAttributes(XmlNode node, XcpOnEthernet ethernet)
    {
      AddAttribute(node, "host", ethernet.Host);
      AddAttribute(node, "port", ethernet.Port);
      AddAttribute(node, "palign", ethernet.PacketAlignment);
      AddAttribute(node, "tcp", ethernet.Tcp);
      AddAttribute(node, "version", ethernet.Version);
    }

    private void WriteAttributes(XmlNode node, SegmentPage page)
    {
      // Enum properties are cast to integer types before the call. The value is therefore handed
      // to AddAttribute as a number and not as an enum.
      AddAttribute(node, "access", (long)page.AccessType);
      AddAttribute(node, "init", (uint)page.InitSegment);
      AddAttribute(node, "number", page.Number);
      AddAttribute(node, "readAccess", (long)page.ReadAccess);
      AddAttribute(node, "writeAccess", (long)page.WriteAccess);
    }

    private void WriteAttributes(XmlNode node, Checksum checksum)
    {
      // The checksum type is passed as its numeric enum value. The external function name and the
      // block size are written as they are.
      AddAttribute(node, "type", (long)checksum.ChecksumType);
      AddAttribute(node, "function", checksum.ExternalFunction);
      AddAttribute(node, "size", checksum.MaxBlockSize);
    }

    private void WriteAttributes(XmlNode node, AddressMapping mapping)
    {
      AddAttribute(node, "destination", mapping.DestinationAddress);
      AddAttribute(node, "size", mapping.Length);
      AddAttribute(node, "source", mapping.SourceAddress);
    }

    private void WriteAttributes(XmlNode node, Segment segment)
    {
      AddAttribute(node, "addressExtension", segment.AddressExtension);
      AddAttribute(node, "compression", segment.Compression);
      AddAttribute(node, "encryption", segment.Encryption);
      AddAttribute(node, "id", segment.Number);
    }

    private void WriteAttributes(XmlNode node, XcpCommunication communication)
    {
      AddAttribute(node, "blockMode", communication.BlockMode);
      AddAttribute(node, "masterBlock", communication.MasterBlockSupported);
      AddAttribute(node, "size", communication.MaxBlockSize);
      AddAttribute(node, "queueSize", communication.InterleavedQueueSize);
      AddAttribute(node, "delay", communication.MinSeparationTime);
      AddAttribute(node, "slaveBlock", communication.SlaveBlockSupported);
    }

    /// <summary>
    /// Writes the protocol layer limits, seed/key settings, the seven timeouts and the optional
    /// command lists onto the same node.
    /// </summary>
    private void WriteAttributes(XmlNode node, XcpProtocolLayer protocol)
    {
      AddAttribute(node, "addressGranularity", protocol.AddressGranularity);
      AddAttribute(node, "byteOrder", (long)protocol.ByteOrder);
      AddAttribute(node, "maxCto", protocol.MaxSizeCto);
      AddAttribute(node, "maxDto", protocol.MaxSizeDto);
      if(protocol.MeasurementSplitAllowed)
        AddAttribute(node, "mSplit", protocol.MeasurementSplitAllowed);
      // seedKeyType is nested inside the SeedKey check, so a type without a key is never stored,
      // and a zero type is left out as well.
      if(protocol.SeedKey != null)
      {
        AddAttribute(node, "seedKey", protocol.SeedKey.ToString());
        if(protocol.SeedKeyType > 0)
          AddAttribute(node, "seedKeyType", protocol.SeedKeyType);
      }
      // SeedKeyA2L is read without a null check, so it must be non-null. Only its first entry is
      // written, under the attribute name SKLib1, and only when that entry is not empty.
      if(protocol.SeedKeyA2L.Count > 0)
      {
        const string libPrefix = "SKLib";
        string seedKeyA2L = protocol.SeedKeyA2L[0];
        if(!string.IsNullOrEmpty(seedKeyA2L))
        {
          string name = string.Format(CultureInfo.InvariantCulture, "{0}{1}", libPrefix, 1);
          AddAttribute(node, name, seedKeyA2L);
        }
      }
      if(protocol.Version != null)
      {
        AddAttribute(node, "version", protocol.Version);
      }
      // The loop writes timeout0 through timeout6, seven attributes, each taken from GetTimeout
      // with the same index. The byte counter matches the parameter passed to GetTimeout.
      for(byte c = 0; c < 7; c++)
      {
        string name = string.Format(CultureInfo.InvariantCulture, "timeout{0}", c);
        AddAttribute(node, name, protocol.GetTimeout(c));
      }
      // Standard commands and level-1 commands go through the same writer. The boolean tells them
      // apart, false for the standard list and true for Lev1Commands. Null or empty lists write
      // nothing.
      if((protocol.Commands != null) && (protocol.Commands.Count > 0))
      {
        this.WriteOptionalCommands(node, protocol.Commands, false);
      }
      if((protocol.Lev1Commands != null) && (protocol.Lev1Commands.Count > 0))
      {
        this.WriteOptionalCommands(node, protocol.Lev1Commands, true);
      }
    }

    private void WriteAttributes(XmlNode node, XcpTimestamp timestamp)
    {
      // The timestamp resolution enum is written as its numeric value. The other values go through
      // AddAttribute directly.
      AddAttribute(node, "fixed", timestamp.Fixed);
      AddAttribute(node, "resolution", (long)timestamp.Resolution);
      AddAttribute(node, "size", timestamp.Size);
      AddAttribute(node, "ticks", timestamp.Ticks);
    }

    private void WriteAttributes(XmlNode node, XcpStimulation stimulation)
    {
      AddAttribute(node, "stimulation", stimulation.BitStimulationSupported);
      AddAttribute(node, "entrySizeGranularity", stimulation.EntrySizeGranularity);
      AddAttribute(node, "maxEntrySize", stimulation.MaxEntrySize);
    }

    /// <summary>
    /// The id comes from the shared rasterList, so a DAQ list that refers to this raster through
    /// GetRasterId writes the same number. This works whichever of the two is written first.
    /// </summary>
    private void WriteAttributes(XmlNode node, XcpRaster raster)
    {
      int id = this.GetRasterId(raster);
      AddAttribute(node, "id", id);
      AddAttribute(node, "consistency", (byte)raster.Consistency);
      AddAttribute(node, "type", (int)raster.ListType);
      AddAttribute(node, "maxDaq", raster.MaxDaqList);
      AddAttribute(node, "name", raster.Name);
      AddAttribute(node, "number", raster.Number);
      AddAttribute(node, "priority", raster.Priority);
      AddAttribute(node, "shortName", raster.ShortName);
      AddAttribute(node, "cycleTime", raster.Cycle);
      AddAttribute(node, "unit", raster.Unit);
      // The packed-mode details and the file-version requirement appear only when packed mode is
      // supported. Otherwise none of the pm attributes are written.
      if(raster.PackedModeSupported)
      {
        AddAttribute(node, "pmode", raster.PackedModeSupported);
        AddAttribute(node, "pmelgr", raster.PMisElementGrouped);
        AddAttribute(node, "pmtsfirst", raster.PMisTimestampOfFirstSample);
        AddAttribute(node, "pmmandt", raster.PMisPackedModeMandatory);
        AddAttribute(node, "pmscnt", raster.PMSampleCount);
        // The null-conditional call gives null for a missing collection, and null > 0 is false, so
        // no attribute is written. Alternative counts 2, 4 and 8 become the text "2,4,8".
        if(raster.PMalternativeSampleCounts?.Count() > 0)
        {
          AddAttribute(node, "pmaltsc", string.Join(",", raster.PMalternativeSampleCounts.Select(p => p.ToString()).ToArray()));
        }
        SetMinFileVersion(VersionXcpGwPackedMd);
      }
    }

    private void WriteAttributes(XmlNode node, XcpDaqList list)
    {
      // A DAQ list refers to its raster by the index from GetRasterId. If that raster has not been
      // written yet, it is appended now and gets the next free index.
      if(list.ActiveRaster != null)
      {
        int raster = this.GetRasterId(list.ActiveRaster);
        AddAttribute(node, "raster", raster);
      }
      AddAttribute(node, "alternating", list.AlternatingTransfer);
      AddAttribute(node, "pidOff", list.DisableIdentification);
      AddAttribute(node, "fixedEvent", list.FixedEvent);
      // FirstPid is nullable here, so the attribute is left out when no value is set. When a value
      // is present it is written as a uint.
      if(list.FirstPid != null)
      {
        AddAttribute(node, "firstPid", (uint)list.FirstPid);
      }
      AddAttribute(node, "list", (int)list.ListType);
      AddAttribute(node, "name", list.Name);
      AddAttribute(node, "number", list.Number);
      AddAttribute(node, "maxOdtEntries", list.MaxOdtEntries);
      AddAttribute(node, "predefined", list.Predefined);
      AddAttribute(node, "prescaler", list.Prescaler);
      AddAttribute(node, "priority", list.Priority);
      AddAttribute(node, "size", list.Size);
      AddAttribute(node, "stimulation", list.StimulationMode);
      AddAttribute(node, "timestamp", list.Timestamp);
      AddAttribute(node, "use", list.Used);
      AddAttribute(node, "user", list.UserDefined);
      AddAttribute(node, "resume", list.UseResume);
      AddAttribute(node, "autoStart", list.AutoStart);
      // Packed mode on a DAQ list also calls for VersionXcpGwPackedMd, the same as on a raster.
      if(list.PackedModeSupported)
      {
        AddAttribute(node, "pmode", list.PackedModeSupported);
        SetMinFileVersion(VersionXcpGwPackedMd);
      }
    }

    private void WriteAttributes(XmlNode node, XcpDaq xcpDaq)
    {
      // Enum-typed DAQ settings are cast to int. All fifteen properties are written without any
      // condition.
      AddAttribute(node, "addressExtension", (int)xcpDaq.AddressExtension);
      AddAttribute(node, "alternating", xcpDaq.Alternating);
      AddAttribute(node, "dynamic", xcpDaq.Dynamic);
      AddAttribute(node, "entrySizeGranularity", xcpDaq.EntrySizeGranularity);
      AddAttribute(node, "idField", (int)xcpDaq.IdentificationField);
      AddAttribute(node, "maxDaq", xcpDaq.MaxDaq);
      AddAttribute(node, "events", xcpDaq.MaxEventChannels);
      AddAttribute(node, "maxOdtEntrySize", xcpDaq.MaxOdtEntrySize);
      AddAttribute(node, "minDaq", xcpDaq.MinDaq);
      AddAttribute(node, "optimisation", (int)xcpDaq.Optimisation);
      AddAttribute(node, "overload", (int)xcpDaq.OverloadIndication);
      AddAttribute(node, "pidOff", xcpDaq.PidOffSupported);
      AddAttribute(node, "prescaler", xcpDaq.PrescalerSupported);
      AddAttribute(node, "resume", xcpDaq.ResumeSupported);
      AddAttribute(node, "store", xcpDaq.StoreSupported);
    }

    /// <summary>
    /// Always appends a FilterList, even when the collection is empty. Each filter gets a Filter
    /// child that carries only its identifier.
    /// </summary>
    private void WriteFilterReferences(XmlNode root, Collection<IFilter> filter)
    {
      XmlNode filterList = root.OwnerDocument.CreateElement("FilterList");
      root.AppendChild(filterList);

      foreach(IFilter f in filter)
      {
        XmlNode filterElement = root.OwnerDocument.CreateElement("Filter");
        filterList.AppendChild(filterElement);
        AddAttribute(filterElement, "id", f.Identifier);
      }
    }

    /// <summary>
    /// The GroupList element is always created. orderedChg and its version requirement are added
    /// only when orderedChannels is true.
    /// </summary>
    private void WriteGroups(XmlNode root, Collection<IGroup> groups, bool orderedChannels)
    {
      XmlNode groupList = root.OwnerDocument.CreateElement("GroupList");
      root.AppendChild(groupList);
      if(orderedChannels)
      {
        AddAttribute(groupList, "orderedChg", true);
        SetMinFileVersion(VersionOrderedChgr);
      }

      foreach(IGroup g in groups)
      {
        this.WriteGroup(groupList, g);
      }
    }

    /// <summary>
    /// Writes the attributes shared by every group, then hands MessageGroup and ChannelGroupCom to
    /// their own overloads for their child elements. Any other group type gets only the shared
    /// attributes.
    /// </summary>
    private void WriteGroup(XmlNode root, IGroup group)
    {
      XmlNode newGroup = root.OwnerDocument.CreateElement("Group");
      root.AppendChild(newGroup);

      AddAttribute(newGroup, "bufferMaxSize", group.BufferMaxSize);
      AddAttribute(newGroup, "bufferMinSize", group.BufferMinSize);
      AddAttribute(newGroup, "bufferType", (uint)group.BufferType);
      AddAttribute(newGroup, "id", group.Identifier);
      WriteTriggerable(newGroup, group);
      AddAttribute(newGroup, "pretriggerSize", group.PretriggerSize);
      AddAttribute(newGroup, "relMax", group.RelativeMaxSize);
      AddAttribute(newGroup, "relMin", group.RelativeMinSize);
      AddAttribute(newGroup, "relPreTrigger", group.RelativePreTriggerSize);
      AddAttribute(newGroup, "pretriggerTime", group.PretriggerTime);
      AddAttribute(newGroup, "transfer", group.Transfer);

      // The runtime class name is stored as the type attribute, for example MessageGroup. Renaming
      // a group class therefore changes what this method writes.
      AddAttribute(newGroup, "type", group.GetType().Name);

      if(group is MessageGroup)
        this.WriteGroup(newGroup, group as MessageGroup);
      else if(group is ChannelGroupCom)
        this.WriteGroup(newGroup, group as ChannelGroupCom);
    }

    /// <summary>
    /// Writes one Filter reference per filter and skips null entries. A group that holds only nulls
    /// ends up with no children.
    /// </summary>
    private void WriteGroup(XmlNode node, MessageGroup group)
    {
      foreach(IFilter f in group.Filter)
      {
        if(f == null)
        {
          continue;
        }

        XmlNode filter = node.OwnerDocument.CreateElement("Filter");
        node.AppendChild(filter);
        AddAttribute(filter, "id", f.Identifier);
      }
    }

    /// <summary>
    /// Writes one element per non-null channel, holding only the channel identifier.
    /// </summary>
    private void WriteGroup(XmlNode node, ChannelGroupCom group)
    {
      foreach(AbstractChannel channel in group.Signals)
      {
        if(channel == null)
        {
          continue;
        }

        // Groups whose runtime type is ChannelGroup write Channel elements and require
        // VersionXcpGwPackedMd. Other ChannelGroupCom groups write EChannel elements. The version
        // call is repeated for each channel, and it never happens when all entries are null.
        bool groupIsAsychronous = group is ChannelGroup;
        XmlNode chg = node.OwnerDocument.CreateElement(groupIsAsychronous ? "Channel" : "EChannel");
        node.AppendChild(chg);
        if(groupIsAsychronous)
        {
          SetMinFileVersion(VersionXcpGwPackedMd);
        }

        AddAttribute(chg, "id", channel.Identifier);
      }
    }

    /// <summary>
    /// Wraps all series in one SeriesList element and writes each series through the single-series
    /// overload.
    /// </summary>
    private void WriteSeries(XmlNode root, ReadOnlyCollection<ISeries> series)
    {
      XmlNode seriesList = root.OwnerDocument.CreateElement("SeriesList");
      root.AppendChild(seriesList);

      foreach(ISeries s in series)
      {
        this.WriteSeries(seriesList, s);
      }
    }

    /// <summary>
    /// Writes the shared series attributes, adds the details for the concrete type, and then
    /// appends a SignalList. The first type test that matches in the chain wins.
    /// </summary>
    private void WriteSeries(XmlNode root, ISeries series)
    {
      XmlNode serData = root.OwnerDocument.CreateElement("Series");
      root.AppendChild(serData);
      AddAttribute(serData, "comment", series.Comment);
      AddAttribute(serData, "name", series.Name);
      AddAttribute(serData, "id", series.Id);
      AddAttribute(serData, "type", series.GetType().Name);
      if(series is Pdu pdu)
      {
        this.WritePduSeries(serData, pdu);
      }
      else if(series is IArFrame frame)
      {
        WriteFrameSeries(serData, frame);
      }
      else if(series is ParameterGroup)
      {
        this.WriteParameterSeries(serData, (series as ParameterGroup));
      }
      else if(series is CanMessage)
      {
        // WriteCanMessage already writes the send signals of a CanSendMessage, so this path
        // returns before the generic SignalList. Other CAN messages continue to it.
        this.WriteCanMessage(serData, series as CanMessage);
        if(series is CanSendMessage)
        {
          // don't add the signals twice
          return;
        }
      }
      else if(series is EcuFunction)
      {
        this.WriteEcuFunction(serData, series as EcuFunction);
      }
      else if(series is SystemMessage)
      {
        // System messages add only their systemId attribute. Their signals still follow in the
        // SignalList.
        SystemMessage systemMessage = series as SystemMessage;
        AddAttribute(serData, "systemId", systemMessage.SystemId);
      }
      else if(series is DiagnoseSeries)
      {
        WriteDiagnoseSeriesInfo(serData, series as DiagnoseSeries);
      }

      this.WriteSignalReference(serData, series.Signals);
    }

    /// <summary>
    /// Signals whose exact runtime type is ConstantSignal are written in full through WriteSignal.
    /// Subclasses of it do not match this test. Every other signal becomes a Signal element that
    /// holds only its id.
    /// </summary>
    private void WriteSignalReference(XmlNode root, ReadOnlyCollection<ISignal> signals)
    {
      XmlNode sigList = root.OwnerDocument.CreateElement("SignalList");
      root.AppendChild(sigList);

      foreach(ISignal s in signals)
      {
        if(s.GetType() == typeof(ConstantSignal))
        {
          // don't store the signal reference
          this.WriteSignal(sigList, s);
          continue;
        }

        XmlNode newSignal = root.OwnerDocument.CreateElement("Signal");
        sigList.AppendChild(newSignal);

        AddAttribute(newSignal, "id", s.Identifier);
      }
    }

    /// <summary>
    /// Writes the CAN id. The canFd and brs attributes are written only for FD messages. Send
    /// messages add their remote flag, delay and send signals.
    /// </summary>
    private void WriteCanMessage(XmlNode node, CanMessage canMessage)
    {
      AddAttribute(node, "canId", canMessage.MessageId);
      if(canMessage.IsCanFd)
      {
        AddAttribute(node, "canFd", canMessage.IsCanFd);
        AddAttribute(node, "brs", canMessage.BitrateSwitch);
      }
      if(canMessage is CanSendMessage)
      {
        CanSendMessage sendMessage = (CanSendMessage)canMessage;
        AddAttribute(node, "remote", sendMessage.RemoteFrame);
        // The dlc is written only for FD messages, for a DLC above 8, or for a remote frame with a
        // nonzero DLC. A classic data frame with DLC 8 writes no dlc, while a remote frame with
        // DLC 4 writes dlc="4".
        if(sendMessage.IsCanFd || sendMessage.Dlc > 8 || (sendMessage.RemoteFrame && sendMessage.Dlc > 0))
          AddAttribute(node, "dlc", sendMessage.Dlc);
        AddAttribute(node, "delay", sendMessage.SendDelay);
        WriteSendSignals(node, sendMessage.SendSignals);
      }
    }

    /// <summary>
    /// Sub-functions are written as Series children inside a nested SeriesList and carry only their
    /// ids, not their contents.
    /// </summary>
    private void WriteEcuFunction(XmlNode root, EcuFunction ecuFunction)
    {
      XmlNode seriesList = root.OwnerDocument.CreateElement("SeriesList");
      root.AppendChild(seriesList);

      foreach(EcuFunction ecu in ecuFunction.SubFunctions)
      {
        XmlNode seriesNode = root.OwnerDocument.CreateElement("Series");
        seriesList.AppendChild(seriesNode);
        AddAttribute(seriesNode, "id", ecu.Id);
      }
    }

    /// <summary>
    /// Only Obd2Parameter adds attributes here, and other DiagnoseSeries types write nothing.
    /// Service and DiagDevice are dereferenced directly, so both must be set. singleReq appears
    /// only when it is true.
    /// </summary>
    private void WriteDiagnoseSeriesInfo(XmlNode node, DiagnoseSeries diagSer)
    {
      if(diagSer is Obd2Parameter)
      {
        Obd2Parameter obdParam = (Obd2Parameter) diagSer;
        AddAttribute(node, "sid", obdParam.Service.SID);
        AddAttribute(node, "pid", obdParam.PID);
        AddAttribute(node, "device", obdParam.DiagDevice.Id);
        AddAttribute(node, "length", obdParam.Length);
        if(obdParam.SingleRequest)
          AddAttribute(node, "singleReq", true);
      }
    }
  }
}
