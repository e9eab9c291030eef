/*
 * Defines, in one internal static class, string constants that spell XML element and attribute
 * names, grouped into regions by protocol, bus, device and configuration area. Members prefixed
 * Attr or Att mostly hold attribute names and the others element names, though the value's casing,
 * not the prefix, is what a reader or writer matches. Two members, AttrTimeoutFormat and
 * AttrOffsetIdxFormat, are composite-format patterns that callers fill with an index before use.
 * No member holds state or runs logic, so any code using these names depends only on their exact
 * spellings.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Xml.Schema;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using Newtonsoft.Json;
using Renci.SshNet;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
  /// <summary>
  /// Constants for XML read/write operations of ProjectStorage
  /// </summary>
  internal static class XmlFields
  {
    #region Attributes
    /// <summary>
    /// Each value is the literal name matched in XML, and XML names are case-sensitive, so a
    /// spelling here must equal the one in stored documents; changing a value changes what every
    /// referencing reader and writer looks for.
    /// </summary>
    internal const string AttrAddress = "address";
    internal const string AttrAllCodes = "allCodes"; // Negotiated seed/key: all 16 bit seedKey transmitted in byte stream
    internal const string AttrChannelComment = "channelComment";
    internal const string AttrCanFd = "canFd";
    internal const string AttrCanFdBrs = "canFdBrs";
    /// <summary>
    /// Distinct from AttrCompression ("compression") and AttrMdfCompr ("cmpr"); the three are
    /// separate XML names and cannot stand in for each other.
    /// </summary>
    internal const string AttrCompressed = "compressed";
    internal const string AttrDaqList = "daqList";
    internal const string AttrDelay = "delay";
    internal const string AttrDeleteData = "deleteData";
    /// <summary>
    /// AttrDestination and AttrDestinationLast are two separate constants, as are AttrPgn and
    /// AttrPgnLast; each Last name is its own attribute and is not built by appending text at run
    /// time.
    /// </summary>
    internal const string AttrDestination = "destination";
    internal const string AttrDestinationLast = "destinationLast";
    internal const string AttrDescending = "descending";
    internal const string AttrDynamic = "dynamic"; // XCP DAQList DYNAMIC state
    internal const string AttrFileComment = "fileComment";
    internal const string AttrInitRequired = "initRequired";
    internal const string AttrInner = "inner"; // CAN PDU onwn inner type (type tag)
    internal const string AttrInterfaceComment = "interfaceComment";
    internal const string AttrInterruptible = "interruptible"; // KWP2000 response message attribute
    internal const string AttrMdfGroup = "mdfGroup"; // Sby measurement array mdf representation attribute
    internal const string AttrMeasurement = "measurement";
    internal const string AttrNegative = "negative";
    internal const string AttrPduDevTypeCan = "PduDeviceCan"; // from System Description PduDevice attribute for distinction with enhanced function
    internal const string AttrPduDevTypeEth = "PduDeviceEth"; // from System Description PduDevice attribute for distinction with basic function
    internal const string AttrPgn = "pgn";
    internal const string AttrPgnLast = "pgnLast";
    internal const string AttrRemote = "remote";
    internal const string AttrReqRaster = "requestRaster";
    internal const string AttrSignalType = "signalType"; // KWP2000/eXamine000X [0..5] signal (float) type specification
    /// <summary>
    /// The source-prefixed names through AttrSourceUseDtoOfEcu all start with "source" followed by
    /// a camel-case stem, which keeps them apart from the unprefixed stems used elsewhere in this
    /// class.
    /// </summary>
    internal const string AttrSourceBurstMode = "sourceBurstMode";
    internal const string AttrSourceByteOrder = "sourceByteOrder";
    internal const string AttrSourceBytesOnly = "sourceBytesOnly";
    internal const string AttrSourceCanId = "sourceCanId";
    internal const string AttrSourceCommandTimeout = "sourceCommandTimeout";
    internal const string AttrSourceCroId = "sourceCroId";
    internal const string AttrSourceDaqAddressExtension = "sourceDaqAddressExtension";
    internal const string AttrSourceDaqConsistency = "sourceDaqConsistency";
    internal const string AttrSourceDescriptor = "sourceDescriptor";
    internal const string AttrSourceDisplayName = "sourceDisplayName";
    internal const string AttrSourceDtoId = "sourceDtoId";
    internal const string AttrSourceDualSync = "sourceDualSync";
    internal const string AttrSourceFirstPid = "sourceFirstPid";
    internal const string AttrSourceLast = "sourceLast";
    internal const string AttrSourceLength = "sourceLength";
    internal const string AttrSourceName = "sourceName";
    internal const string AttrSourceNumber = "sourceNumber";
    /// <summary>
    /// The value is "sourceResume", shorter than the member name, so a search of stored XML must
    /// use the value, not a name derived from the identifier.
    /// </summary>
    internal const string AttrSourceResumeSupported = "sourceResume";
    internal const string AttrSourceScalingFactor = "sourceScalingFactor";
    internal const string AttrSourceScalingUnit = "sourceScalingUnit";
    internal const string AttrSourceShortName = "sourceShortName";
    internal const string AttrSourceStationAddress = "sourceStationAddress";
    internal const string AttrSourceUseDtoOfEcu = "sourceUseDtoOfEcu"; // no use (see SourceInitParams.ccpUseDtoOfEcu)
    /// <summary>
    /// The three specific names put "specific" before a stem that also exists plainly, e.g.
    /// "specificPgn" beside "pgn", so the plain and specific spellings never collide.
    /// </summary>
    internal const string AttrSpecificSource = "specificSource";
    internal const string AttrSpecificDestination = "specificDestination";
    internal const string AttrSpecificPgn = "specificPgn";
    internal const string AttrStationId = "stationId";
    #endregion Attributes

    #region Composite elements
    /// <summary>
    /// Composite element names use Pascal-case values, unlike the camel-case attribute values
    /// above, so Init ("Init") stays distinct from AttrInit ("init") even though the words match.
    /// </summary>
    internal const string BaseType = "BaseType";
    internal const string CodeList = "CodeList";
    internal const string Finish = "Finish";
    internal const string Init = "Init";
    internal const string Message = "Message";
    internal const string Messages = "Messages";
    internal const string MessageSequence = "MessageSequence";
    internal const string Negotiation = "Negotiation";
    internal const string OutEntries = "OutEntries";
    internal const string OutEntriesList = "OutEntriesList";
    internal const string Range = "Range";
    internal const string Ranges = "Ranges";
    internal const string Repeat = "Repeat";
    internal const string SendGroup = "SendGroup";
    internal const string SendGroups = "SendGroups";
    internal const string SendSignal = "SendSignal";
    internal const string SendSignals = "SendSignals";
    internal const string Sequence = "Sequence";
    internal const string Sequences = "Sequences";
    #endregion Composite elements

    #region Protocol specific elements and their attributes
    #region CCP elements
    internal const string AttrEntrySizeGranularity = "entrySizeGranularity"; // CCP Explore data
    internal const string AttrIdField = "idField";
    /// <summary>
    /// The value is "events", without the "max" that the member name carries.
    /// </summary>
    internal const string AttrMaxEvents = "events";
    /// <summary>
    /// Has no Attr prefix yet holds the camel-case value "maxOdtEntrySize"; it is a different name
    /// from AttrMaxEntrySize ("maxEntrySize") in the DAQList region.
    /// </summary>
    internal const string MaxOdtEntrySize = "maxOdtEntrySize";
    internal const string AttrMinDaq = "minDaq";
    internal const string AttrOptimisation = "optimisation";
    internal const string AttrOverload = "overload";
    internal const string AttrPidOff = "pidOff";
    #endregion CCP elements

    #region XCP elements
    internal const string AttrAlternating = "alternating";
    internal const string AttrFixedEvent = "fixedEvent";
    internal const string AttrList = "list";
    internal const string AttrMaxOdtEntries = "maxOdtEntries";
    internal const string AttrPredefined = "predefined";
    internal const string AttrPrescaler = "prescaler";
    internal const string AttrSize = "size";
    /// <summary>
    /// Differs from the Stimulation element name only by its first letter's case; since XML names
    /// are case-sensitive, "stimulation" and "Stimulation" never match each other.
    /// </summary>
    internal const string AttrStimulation = "stimulation";
    internal const string AttrTimestamp = "timestamp";
    internal const string AttrUse = "use";
    #endregion XCP elements

    #region CCP and XCP elements
    internal const string AttrCanIdVariable = "canIdVariable";
    internal const string AttrMaxDaq = "maxDaq";
    internal const string Stimulation = "Stimulation";
    #endregion CCP and XCP elements

    #region XCP Element DAQList
    internal const string AttrMaxEntrySize = "maxEntrySize";
    internal const string AttrResolution = "resolution";
    #endregion XCP Element DAQList

    #region XCP Element Stimulation
    internal const string AttrFixed = "fixed";
    #endregion XCP Element Stimulation

    #region XCP Element TimeStamp
    /// <summary>
    /// Pascal-case element name; its lower-case twin AttrTimestamp ("timestamp") is a different XML
    /// name, and AttrTicks below is the attribute grouped with it.
    /// </summary>
    internal const string Timestamp = "Timestamp";
    internal const string AttrTicks = "ticks";
    #endregion XCP Element TimeStamp

    #region KWP2000 elements and their attributes
    internal const string AttrByteOrder = "byteOrder";
    internal const string AttrSeedKey = "seedKey";
    internal const string AttrSeedKeyType = "seedKeyType";
    internal const string AttrVersion = "version";
    #endregion KWP2000 elements and their attributes

    #region UDS specific 
    // Protocol content (+ sub-elements) used by CCP and CCPM6 as well, hence no CCP var prefix
    internal const string Protocol = "Protocol";
    /// <summary>
    /// Composite-format pattern: string.Format(XmlFields.AttrTimeoutFormat, 3) yields "timeout3",
    /// so one constant names a whole family of numbered attributes; which indices exist is decided
    /// by the callers, not here.
    /// </summary>
    internal const string AttrTimeoutFormat = "timeout{0}";
    internal const string Communication = "Communication";
    internal const string AttrBlockMode = "blockMode";
    internal const string AttrMasterBlock = "masterBlock";
    internal const string AttrSlaveBlock = "slaveBlock";
    internal const string Segments = "Segments";
    internal const string Segment = "Segment";
    internal const string AttrAddressExtension = "addressExtension";
    internal const string AttrCompression = "compression";
    internal const string AttrEncryption = "encryption";
    #endregion UDS specific

    #region Transport layer specific
    internal const string TransportLayer = "TransportLayer";
    internal const string TimeCorr = "TimeCorr";
    internal const string TimeCorrDevPara = "DevPar";
    /// <summary>
    /// From here the attribute constants use the Att prefix and Pascal-case values such as "ExpSyn"
    /// and "TTicks", unlike the camel-case attribute values elsewhere; the member prefix has no
    /// effect on the stored name.
    /// </summary>
    internal const string AttExpSyn = "ExpSyn";
    internal const string AttClusterId = "ClusterId";
    /// <summary>
    /// Stored as plain "Level"; the Ts in the member name is not part of the value.
    /// </summary>
    internal const string AttTsLevel = "Level";
    internal const string AttTsRelEcu = "TsRelEcu";
    internal const string AttClockId = "ClockId";
    internal const string AttClSrc = "ClSrc";
    internal const string AttClRdab = "ClRdab";

    internal const string AttSynFeat = "SynFeat";
    internal const string AttQual = "Qual";
    internal const string AttTTicks = "TTicks";
    internal const string AttTUnit = "TUnit";
    internal const string AttTSize8 = "TSize8";
    internal const string AttMaxTs = "MaxTs";
    internal const string AttEpoch = "Epoch";

    internal const string Checksum = "Checksum";
    #endregion Transport layer specific

    #region ECU specific
    /// <summary>
    /// Has no Attr prefix, yet its value is lower-case "mapping", the casing this class otherwise
    /// uses for attribute names.
    /// </summary>
    internal const string AddressMapping = "mapping";
    internal const string Pages = "Pages";
    internal const string Page = "Page";
    internal const string AttrAccess = "access";
    /// <summary>
    /// Lower-case counterpart of the Init element name ("Init"); the two differ only by case and
    /// are separate XML names.
    /// </summary>
    internal const string AttrInit = "init"; // XCP SetCalPage-Command type
    internal const string AttrReadAccess = "readAccess";
    internal const string AttrWriteAccess = "writeAccess";
    internal const string Raster = "Raster";
    internal const string AttrPriority = "priority"; // naming for both task or thread priority
    #endregion ECU specific

    #region Logger specific
    internal const string AttrLog = "log";
    internal const string AttrRetries = "retries";
    internal const string AttrStore = "store";
    internal const string AttrSourceStore = "sourceStore";
    internal const string AttrUser = "user";
    #endregion Logger specific

    #region DiagSession specific
    internal const string AttrBroadcast = "broadcast";
    internal const string AttrBtlCycles = "btlCycles";
    internal const string AttrBtlCyclesFd = "btlCyclesFd";
    internal const string AttrMaster = "master";
    internal const string AttrSamplesPerBit = "samplesPerBit";
    /// <summary>
    /// The value is "maxDlc", without the Req of the member name, while AttrMaxDlcReqFd keeps it as
    /// "maxDlcReqFd", so the two values do not follow one pattern.
    /// </summary>
    internal const string AttrMaxDlcReq = "maxDlc";
    internal const string AttrMaxDlcFd = "maxDlcFd";      // HS-CAN DLC for measurement channels
    internal const string AttrMaxDlcReqFd = "maxDlcReqFd";  // FD-CAN DLC for request submits
    /// <summary>
    /// Stored under the short value "maxBl"; AttrMeasSplitAllowed below is likewise shortened to
    /// "mSplit".
    /// </summary>
    internal const string AttrMaxBusLoad = "maxBl";
    internal const string AttrMeasSplitAllowed = "mSplit";
    /// <summary>
    /// The value "tdcFd" extends AttrDelayComp's value "tdc" with an Fd suffix, keeping the two
    /// names separate.
    /// </summary>
    internal const string AttrTdcOnFd = "tdcFd";
    internal const string AttrSlave = "slave";
    internal const string AttrHost = "host";
    internal const string AttrTcp = "tcp";
    internal const string Source = "Source";
    #endregion DiagSession specific

    #region XCP/CCP Diag over CAN
    internal const string AttrDefaultCanId = "defaultCanId";
    internal const string DefaultRaster = "defaultRaster";
    #endregion XCP/CCP Diag over CAN

    #region XCP Tcp Interface specific
    internal const string AttrConfigId = "configId";
    internal const string AttrConnectionMode = "connectionMode";
    internal const string Identification = "Identification";
    /// <summary>
    /// The three identification attributes are fixed constants, not a format pattern like
    /// AttrOffsetIdxFormat, so a further id would need its own constant.
    /// </summary>
    internal const string AttrId1 = "id1";
    internal const string AttrId2 = "id2";
    internal const string AttrId3 = "id3";
    internal const string AttrMaxCto = "maxCto";
    internal const string AttrMaxDto = "maxDto";
    internal const string AttrAutoStart = "autoStart";
    internal const string AttrAddressGranularity = "addressGranularity";
    internal const string OdtList = "OdtList";
    internal const string Odt = "Odt";
    #endregion XCP Tcp Interface specific

    #region General
    internal const string TransportLayerList = "TransportLayerList";
    internal const string ModuleList = "ModuleList";
    internal const string DefaultDevice = "DefaultDevice";
    internal const string AttrModule = "module";
    internal const string CcpDaqList = "CcpDaqList";
    internal const string DaqList = "DaqList";
    internal const string AttrQueueSize = "queueSize";
    internal const string AttrName = "name";
    internal const string AttrTransportLayerInst = "tli";
    internal const string AttrAttribute = "attribute";
    internal const string AttrComment = "comment";
    internal const string AttrType = "type";
    internal const string AttrProgram = "program";
    /// <summary>
    /// Filled like AttrTimeoutFormat: string.Format(XmlFields.AttrOffsetIdxFormat, 0) gives
    /// "offset0", and an index of 12 gives "offset12", so the name grows with the number of digits.
    /// </summary>
    internal const string AttrOffsetIdxFormat = "offset{0}";
    #endregion General

    #region Vcu and Vxu specific elements
    internal const string BlockRead = "BlockRead";
    internal const string AttrActive = "active";
    internal const string AttrTrigger = "trigger";
    internal const string AttrNoLog = "noLog";
    internal const string AttrMaxChange = "maxChange";
    /// <summary>
    /// Lower-case counterpart of the Checksum element name ("Checksum"); only the first letter's
    /// case separates them.
    /// </summary>
    internal const string AttrChecksum = "checksum";
    internal const string AttrData = "data";
    internal const string AttrId = "id";
    #endregion Vcu and Vxu specific elements

    #region Common Vcu/Vxu and SVX attributes
    internal const string AttrDescription = "description";
    internal const string AttrRevision = "revision";
    #endregion Common Vcu/Vxu and SVX attributes
    #endregion Protocol specific elements and their attributes

    #region Environment, DUT and Experiment
    internal const string AttrIncomplete = "incomplete";
    #endregion Environment, DUT and Experiment

    #region Network and Bus specific
    internal const string AttrShortName = "shortName";
    internal const string AttrBaudrate = "baudrate";
    internal const string AttrBaudrateFd = "baudrateFd";     // FD-CAN/HS-CAN
    internal const string AttrSourceBaudrate = "sourceBaudrate";
    internal const string AttrSamplePoint = "samplePoint";
    internal const string AttrSamplePoint2 = "samplePoint2";   // Secondary sample point logical constant
    internal const string AttrSamplePointFd = "samplePointFd"; // FD-CAN/HS-CAN
    internal const string AttrSecSamplePoint2 = "ssp";         // Secondary sample point for stored attribute value
    internal const string AttrSourceSamplePoint = "sourceSamplePoint";
    internal const string AttrSourceBtlCycles = "sourceBtlCycles";
    internal const string AttrSourceVersion = "sourceVersion";
    internal const string AttrSampleRate = "sampleRate";
    internal const string AttrSourceSampleRate = "sourceSampleRate";
    internal const string AttrSjw = "sjw";
    internal const string AttrSjwFd = "sjwFd";        // FD-CAN/HS-CAN
    internal const string AttrDelayComp = "tdc";      // Transmitter Delay Compensation
    internal const string AttrLocalEcho = "echo";
    internal const string AttrEFrames = "eframes";        // Display error frames
    internal const string AttrFdMode = "fd";
    internal const string AttrIsoConfFd = "iso";
    /// <summary>
    /// Differs from AttrCanFd ("canFd") only in the case of its last letter; XML names are
    /// case-sensitive, so the two are separate attributes and swapping the constants would address
    /// the other one.
    /// </summary>
    internal const string AttrHasCanFd = "canFD";   // Network supports CAN FD
    internal const string AttrDstgFd = "dstgFd";    // differentiate between mixed networks (transceiver targeting global or fd interframespace)
    internal const string AttrSourceSjw = "sourceSjw";
    /// <summary>
    /// Unprefixed counterparts of AttrSourceCroId, AttrSourceDtoId, AttrSourceDualSync,
    /// AttrSourceFirstPid, AttrSourceNumber and AttrSourceScalingFactor; each value is the source
    /// stem without "source", e.g. "croId" beside "sourceCroId".
    /// </summary>
    internal const string AttrCroId = "croId";
    internal const string AttrDtoId = "dtoId";
    internal const string AttrDualSync = "dualSync";
    internal const string AttrFirstPid = "firstPid";
    internal const string AttrNumber = "number";
    internal const string AttrScalingFactor = "scalingFactor";
    #endregion Network and Bus specific

    #region Array element specific
    internal const string AttrArraySize = "arraySize";
    internal const string AttrIndex = "index";
    #endregion Array element specific

    #region Interface
    internal const string AttrVisible = "visible";
    #endregion Interface

    #region Instrumentation
    internal const string AttrCmdLine = "cmdLine";
    internal const string AttrWorkDir = "workDir";
    internal const string AttrWait = "wait";
    internal const string Instrumentation = "Instrumentation";
    #endregion Instrumentation

    #region Licencing

    internal const string Licenses = "Licenses";

    #endregion

    #region Config: Environment

    // for AutoWake/BusyHour support
    internal const string AttrWakeUp = "wakeUp";

    // ES Item LD-1261 - Development of triple
    internal const string AttrTriple = "triple";

    // for J1939 coexistence
    internal const string AttrJ1939Coex = "j1939coex";

    // Resource/Configuration/
    internal const string NodeAutoWake = "AutoWake";
    internal const string AttrStartDelayBh = "sdbhv";
    /// <summary>
    /// The AutoWake attribute values drop the Aw of their member names, e.g. "mode" and "dayMask";
    /// "mode" is generic, and nothing in the value itself marks it as belonging to AutoWake.
    /// </summary>
    internal const string AttrAwMode = "mode";
    internal const string AttrAwMeasureActive = "measureActive";
    internal const string AttrAwMeasureTime = "measureTime";
    internal const string AttrAwWakeTime = "wakeTime";
    internal const string AttrAwDayMask = "dayMask";

    #endregion

    #region Config: DiagSession

    // Resource/Configuration/DiagSession/Protocol[@type="CCPM6"]/
    internal const string NodeDaqCanIdDict = "DaqCanIdDict";
    /// <summary>
    /// The constants pair by name: NodeDaqCanIdDict with NodeDaqCanId and NodeEvtCanIdDict with
    /// NodeEvtCanId, each entry name followed by its own id attribute, AttDaqId ("daqId") and
    /// AttEvtId ("evtId").
    /// </summary>
    internal const string NodeDaqCanId = "DaqCanId";
    internal const string AttDaqId = "daqId";
    internal const string NodeEvtCanIdDict = "EvtCanIdDict";
    internal const string NodeEvtCanId = "EvtCanId";
    internal const string AttEvtId = "evtId";

    // Resource/Configuration/DiagSession/Protocol[@type="Obd2"]/
    internal const string NodeServices = "Services";
    /// <summary>
    /// Differs from NodeServices only by the trailing "s", so the two names must not be swapped.
    /// </summary>
    internal const string NodeService = "Service";
    internal const string AttrServiceID = "sid";
    /// <summary>
    /// Holds "description", the same value as AttrDescription; both constants therefore name the
    /// same XML attribute.
    /// </summary>
    internal const string AttrServiceDesc = "description";
    internal const string AttrParamID = "pid";
    internal const string AttrParamLen = "length";
    internal const string AttrDiagDevice = "device"; // used for OBD-II
    internal const string NodeObd2IntfPar = "Obd2InterfaceParam";
    internal const string AttrObd2Bitrate = "bitrate";
    internal const string AttrObd2ExtFrame = "extendedFrame";
    internal const string AttrObd2ToP2Can = "toP2Can";
    internal const string AttrObd2ToP2sCan = "toP2sCan";
    internal const string AttrObd2ToNAr = "toNAr";
    internal const string AttrObd2ToNCr = "toNCr";
    internal const string AttrObd2SglReq = "singleReq";
    internal const string AttrObd2ForceEobd = "forceEobd";
    internal const string AttrObd2ForcePduMax = "forcePduMax";

    // Resource/Configuration/DiagSession/Protocol[@type="Obd6"]/
    internal const string NodeObd2CommPar = "Obd2CommParam";
    internal const string NodeObd2ClPar = "Obd2ClientParam";
    internal const string AttrObd2IgnOffAct = "ignOffAct";
    internal const string AttrObd2LogSuppPar = "logSuppPar";
    internal const string AttrPowerEnable = "pwrEna";
    internal const string AttrObd2EcuAddr = "ecuAddr"; // NOTE: shared use by StartDiagSession

    #endregion

    #region Config: PDU

    // Resource/Configuration/DiagSession/Protocol[@type="Signal-based"]/Range/Signals/
    internal const string NodeSignalPdu = "SignalPdu";
    internal const string NodeContainerPdu = "ContainerPdu";

    // Resource/Configuration/DiagSession/Protocol[@type="Packet-based"]/
    internal const string NodeCanFrame = "CanFrame";
    internal const string NodeEthFrame = "EthernetFrame";
    internal const string NodeEthFrameOrig = "Orig";
    internal const string NodeEthFrameTarg = "Targ";
    internal const string NodeEthEndPt = "EndPt";
    internal const string NodeMultiplexorRanges = "MpxRanges";
    /// <summary>
    /// Holds "Range", the same value as the composite element constant Range, so the name alone
    /// does not tell which region a Range element belongs to.
    /// </summary>
    internal const string NodeMultiplexorRange = "Range";

    //~~ Node attribute types
    internal const string AttrPduHdrType = "hdr";
    internal const string AttrPduHdrId = "hdrId";
    internal const string AttrPduOffset = "offs";
    internal const string AttrPduLength = "pduLen";
    internal const string AttrPduSecure = "sec";
    internal const string AttrEthEpAddr = "addr";
    internal const string AttrEthEpPort = "port";
    internal const string AttrEthEpProt = "prot";
    internal const string AttrMpxRangeMin = "rmin";
    internal const string AttrMpxRangeMax = "rmax";
    #endregion

    #region Config: Device
    internal const string AttrSuperSeries = "super";
    internal const string AttrOwnerDevice = "owned";
    #endregion

    #region Config: Module

    // Resource/Configuration/DiagSession/Protocol[@type="Packet-based"]/DataImage[@encoding="Mdf"]/
    internal const string AttrHasArPdu = "arpdu";   // ETH-topology to be encoded optionally (not by default)
    internal const string AttrEthVTag = "vTag";
    internal const string AttrEthMtu = "mtu";
    internal const string AttrEthMac = "mac";
    internal const string AttrMdfVer = "ver";
    internal const string AttrMdfCompr = "cmpr";
    internal const string AttrPmSupp = "pmode";
    internal const string AttrPmElmGrpd = "pmelgr";
    internal const string AttrPmTsFSmpl = "pmtsfirst";
    internal const string AttrPmMandatory = "pmmandt";
    internal const string AttrPmSmplCt = "pmscnt";
    internal const string AttrPmAltSC = "pmaltsc";

    // Resource/Configuration/DiagSession/Protocol[@type="Packet-based"]/CloudService/[@type="Azure_FTP"]/
    internal const string AttrMsHost = "host";
    internal const string AttrMsPort = "port";
    internal const string AttrMsPath = "path";
    internal const string AttrMsSessLim = "slim";
    internal const string AttrMsTmo = "to";
    internal const string AttrMsCheckRCA = "crca";
    internal const string AttrMsCheckClt = "ccer";
    internal const string AttrMsCheckLin = "clog";
    internal const string AttrMsUName = "un";
    internal const string AttrMsPWord = "pw";
    internal const string AttrMsHasAux = "asrv";
    /// <summary>
    /// The aux host, port and path names repeat the main ones with an "a" prefix: "ahost", "aport"
    /// and "apath".
    /// </summary>
    internal const string AttrMsAuxHost = "ahost";
    internal const string AttrMsAuxPort = "aport";
    internal const string AttrMsAuxPath = "apath";

    // Resource/Configuration/DiagSession/Protocol[@type="Packet-based"]/CloudService/[@type="Azure_REST"]/
    internal const string AttrAzContainer = "cont";
    internal const string AttrAzApi = "api";
    internal const string AttrAzPath = "path";
    internal const string AttrAzAccount = "acc";
    internal const string AttrAzSASToken = "sastok";
    #endregion Config: Module
  }
}
