/*
 * Collects, as compile-time constants, the fixed text used for storage: two user-facing error
 * messages, node names for devices, hardware interfaces, segmentation modes, signals and storage
 * destinations, platform and logger identifiers, and the element names, attribute names and
 * version strings of the XML format. Every member is an internal const string, so the class holds
 * no state, needs no initialisation and needs no call order. The compiler copies each value into
 * every place that uses it. Several constants share the same text, so a lookup by value cannot
 * tell them apart, and editing one does not change the others.
 */
using System.Linq;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    /// <summary>
    /// Exposes string resources for xml access.
    /// </summary>
    internal static class StorageResources
    {
        #region Storage Errors

        /// <summary>
        /// Contains no format placeholder, so it can be shown as is; if it is ever passed to
        /// string.Format as the format, any brace added to the text must be doubled or the call
        /// throws a FormatException.
        /// </summary>
        internal const string ErrorSeedKeyInvalid = "Seed & Key information could not be read. Seed & Key file will be removed from configuration. In case you require Seed & Key set link to library again.";
        /// <summary>
        /// Composite format string with one placeholder: string.Format(ErrorTriggerNotFound,
        /// "Signal1") yields "The associated trigger for Signal1 was not found. ...". Calling
        /// string.Format with no argument throws a FormatException, because index 0 has no value;
        /// extra arguments are ignored.
        /// </summary>
        internal const string ErrorTriggerNotFound = "The associated trigger for {0} was not found. Trigger for that object will not be present. Please check and adept your configuration.";

        #endregion

        #region Device nodes

        /// <summary>
        /// Device node names put the protocol first in the constant name but last in the value, for
        /// example DeviceCan is "CanDevice"; code must use the constant and not rebuild the text
        /// from the member name.
        /// </summary>
        internal const string DeviceCan = "CanDevice";
        internal const string DeviceCcp = "CcpDevice";
        internal const string DeviceJ1939 = "J1939Device";

        #endregion

        #region Interface nodes
        
        /// <summary>
        /// Interface node names are mostly the bare medium name; InterfaceRndis is the exception,
        /// since its value "RndisUsb" is not the text after the Interface prefix, so deriving a
        /// value from a member name gives the wrong text.
        /// </summary>
        internal const string InterfaceCan = "Can";
        internal const string InterfaceDigitalIO = "DigitalIO";
        internal const string InterfaceLan = "Lan";
        internal const string InterfaceMEth = "MEth";
        internal const string InterfaceModem = "Modem";
        internal const string InterfaceRndis = "RndisUsb";
        internal const string InterfaceSerialPort = "SerialPort";
        internal const string InterfaceWlan = "Wlan";

        #endregion

        #region Segmentation Modes

        /// <summary>
        /// Segmentation mode names all end in "Segmentation"; SegmentationTime is
        /// "TimeBasedSegmentation", not "TimeSegmentation", so only the constant gives the right
        /// text.
        /// </summary>
        internal const string SegmentationFrequent = "FrequentSegmentation";
        internal const string SegmentationPower = "PowerSegmentation";
        internal const string SegmentationReboot = "RebootSegmentation";
        internal const string SegmentationRecording = "RecordingSegmentation";
        internal const string SegmentationTime = "TimeBasedSegmentation";

        #endregion

        #region Signal nodes 
        
        /// <summary>
        /// SignalChannel and SignalEvChannel have the same values as XmlChannel and XmlEvChannel
        /// further down, so a string compared against either pair matches both, and changing only
        /// one constant of a pair makes the two differ.
        /// </summary>
        internal const string SignalCan = "CanSignal";
        internal const string SignalCcp = "CcpSignal";
        internal const string SignalChannel = "Channel";
        internal const string SignalEvChannel = "EChannel";
        internal const string SignalJ1939 = "J1939Signal";
        /// <summary>
        /// SignalTypePdu breaks the naming pattern of its neighbours, but its value "PduSignal"
        /// follows the same protocol-plus-Signal form as "CanSignal" and "J1939Signal".
        /// </summary>
        internal const string SignalTypePdu = "PduSignal";
        internal const string SignalVirtual = "VirtualSignal";

        #endregion

        #region Storage Destinations

        /// <summary>
        /// The two storage destination values, "FtpServer" and "LocalStorage", share no common
        /// suffix, so the set cannot be recognised by a pattern and must be matched by exact value.
        /// </summary>
        internal const string StorageFtp = "FtpServer";
        internal const string StorageLocal = "LocalStorage";

        #endregion

        #region Supported Platforms

        #region TQ241

        /// <summary>
        /// Platform identifiers whose values repeat the constant names exactly, so
        /// nameof(UC2P1130101) and UC2P1130101 give the same text; because const values are copied
        /// into each use at compile time, every assembly using them must be rebuilt after a value
        /// changes.
        /// </summary>
        internal const string UC2P1130101 = "UC2P1130101";
        internal const string UC2P1130201 = "UC2P1130201";
        internal const string UC2P1130301 = "UC2P1130301";
        internal const string UC2P1130401 = "UC2P1130401";
        internal const string UC2P1130501 = "UC2P1130501";
        internal const string UC2P1130601 = "UC2P1130601";
        internal const string UC2P1130701 = "UC2P1130701";
        internal const string UC2P1130801 = "UC2P1130801";
        internal const string UC2P1130901 = "UC2P1130901";
        internal const string UC2P1131401 = "UC2P1131401";
        internal const string UC2P1131601 = "UC2P1131601";
        
        #endregion

        #region Fri2Go

        /// <summary>
        /// This group follows the same rule that the value equals the name; the numbers are not
        /// contiguous (1210401 is followed by 1211101), so code must not assume every value between
        /// the first and last entry exists.
        /// </summary>
        internal const string UC2S1210101 = "UC2S1210101";
        internal const string UC2S1210201 = "UC2S1210201";
        internal const string UC2S1210301 = "UC2S1210301";
        internal const string UC2S1210401 = "UC2S1210401";
        internal const string UC2S1211101 = "UC2S1211101";

        #endregion

        #region Logger

        /// <summary>
        /// Logger identifiers, again with values equal to their names; they differ only in the
        /// suffix after UniCan2Logger, and an ordinal string comparison of them is case-sensitive.
        /// </summary>
        internal const string UniCan2LoggerVelmerix = "UniCan2LoggerVelmerix";
        internal const string UniCan2LoggerD = "UniCan2LoggerD";
        internal const string UniCan2LoggerE = "UniCan2LoggerE";
        internal const string UniCan2LoggerP = "UniCan2LoggerP";
        internal const string UniCan2LoggerS = "UniCan2LoggerS";

        #endregion

        #endregion

        #region XmlEntities

        /// <summary>
        /// XML names are case-sensitive under the XML standard, so "ADD" and "AND" do not match
        /// "Add" or "And"; the operator entries mix styles, with "ADD", "SUB", "MUL", "DIV", "MOD"
        /// and "POWER" in upper case but "BitAnd", "BitOr", "BitXor" and "Shift" in mixed case.
        /// </summary>
        internal const string XmlAdd = "ADD";
        internal const string XmlAnd = "AND";
        /// <summary>
        /// XmlAttFastRetryTime and XmlAttrFastRetryTime both hold "fastRetryTime", so both resolve
        /// to one attribute; changing only one of them would make code that reads and writes
        /// through different constants disagree.
        /// </summary>
        internal const string XmlAttFastRetryTime = "fastRetryTime";
        internal const string XmlAttrA2L = "a2l";
        internal const string XmlAttrAbsoluteTime = "absoluteTime";
        internal const string XmlAttrAckError = "ackError";
        internal const string XmlAttrActiveConversion = "activeConversion";
        internal const string XmlAttrActiveTransport = "activeTransport";
        internal const string XmlAttrAddress = "address";
        internal const string XmlAttrAddressExtension = "addressExtension";
        internal const string XmlAttrApiLevel = "apiLevel";
        internal const string XmlAttrApiLevel3 = "apiLevel3";
        internal const string XmlAttrApn = "accessPoint";
        internal const string XmlAttrAsyncAq = "asyncAq";
        internal const string XmlAttrAuthentication = "authentication";
        internal const string XmlAttrAuthor = "author";
        internal const string XmlAttrBit0Error = "bit0Error";
        internal const string XmlAttrBit1Error = "bit1Error";
        internal const string XmlAttrBitrate = "bitrate";
        internal const string XmlAttrBitrate2 = "bitrate2";
        internal const string XmlAttrBtr = "btr";
        internal const string XmlAttrBtr0 = "btr0";
        internal const string XmlAttrBtr1 = "btr1";
        internal const string XmlAttrBtr2 = "btr2";
        internal const string XmlAttrBufferMaxSize = "bufferMaxSize";
        internal const string XmlAttrBufferMinSize = "bufferMinSize";
        internal const string XmlAttrBufferType = "bufferType";
        internal const string XmlAttrBurstMode = "burstMode";
        internal const string XmlAttrBusOff = "busOff";
        internal const string XmlAttrBusWarning = "busWarning";
        internal const string XmlAttrByteOrder = "byteOrder";
        internal const string XmlAttrBytesOnly = "bytesOnly";
        /// <summary>
        /// Attribute texts do not always follow the member names; for example, XmlAttrCanDlc is
        /// "dlc" and XmlAttrCanFdBrs is "brs". The value, not the name, is what appears in the XML.
        /// </summary>
        internal const string XmlAttrCanDlc = "dlc";
        internal const string XmlAttrCanFd = "canFd";
        internal const string XmlAttrCanFdBrs = "brs";
        internal const string XmlAttrCanId = "canId";
        internal const string XmlAttrCanType = "canType";
        internal const string XmlAttrCcpVersion = "ccpVersion";
        internal const string XmlAttrChannelData = "channelData";
        internal const string XmlAttrCleanAgeLimit = "cleanAgeLimit";
        internal const string XmlAttrCleanAgeLimitLog = "cleanAgeLimitLog";
        internal const string XmlAttrCleanDelay = "cleanDelay";
        internal const string XmlAttrCleanSchedule = "cleanSchedule";
        internal const string XmlAttrClear = "clear";
        internal const string XmlAttrColumnSeparator = "columnSeparator";
        internal const string XmlAttrCommand = "command";
        internal const string XmlAttrConfiguration = "configuration";
        internal const string XmlAttrConsistency = "consistency";
        internal const string XmlAttrContinueEnd = "continueEnd";
        internal const string XmlAttrConversion = "conversion";
        internal const string XmlAttrCrcError = "crcError";
        internal const string XmlAttrCrystal = "crystal";
        internal const string XmlAttrCycleTime = "cycleTime";
        internal const string XmlAttrDataBits = "dataBits";
        internal const string XmlAttrDataOffset = "dataOffset";
        internal const string XmlAttrDataSize = "dataSize";
        internal const string XmlAttrDataType = "dataType";
        internal const string XmlAttrDate = "date";
        internal const string XmlAttrDay = "day";
        internal const string XmlAttrDecimal = "decimal";
        internal const string XmlAttrDepartment = "department";
        internal const string XmlAttrDownloadDelay = "downloadDelay";
        internal const string XmlAttrDownloadMaxRetries = "downloadMaxRetries";
        internal const string XmlAttrDownloadRetrySchedule = "downloadRetrySchedule";
        internal const string XmlAttrDownloadSchedule = "downloadSchedule";
        internal const string XmlAttrDurationEnd = "durationEnd";
        internal const string XmlAttrDurationPeriod = "durationPeriod";
        internal const string XmlAttrDurationStartup = "durationStartup";
        /// <summary>
        /// The EAP attribute values are short forms, and XmlAttrEapUser holds "user", the same text
        /// as XmlAttrUsername and XmlAttMUsername; XML attribute names only need to be unique
        /// within one element, so this sharing works as long as no two of them are written on the
        /// same element.
        /// </summary>
        internal const string XmlAttrEapAnonUser = "anon";
        internal const string XmlAttrEapAuth = "auth";
        internal const string XmlAttrEapPass = "pass";
        internal const string XmlAttrEapSrvCrt = "certf";
        internal const string XmlAttrEapSrvCrtShadow = "certsh";
        internal const string XmlAttrEapUser = "user";
        internal const string XmlAttrEcuDto = "ecuDto";
        internal const string XmlAttrEcuInstance = "ecuInstance";
        internal const string XmlAttrEdge = "edge";
        internal const string XmlAttrElemSize = "elemSize";
        internal const string XmlAttrEncrypted = "isEncrypted";
        internal const string XmlAttrErrorCycles = "errorCycles";
        internal const string XmlAttrErrorValue = "errorValue";
        internal const string XmlAttrExtLogEvents = "extLogEvents";
        internal const string XmlAttrFactor = "factor";
        internal const string XmlAttrFastRetryCount = "fastRetryCount";
        internal const string XmlAttrFastRetryTime = "fastRetryTime";
        internal const string XmlAttrFilePath = "filePath";
        internal const string XmlAttrFilePattern = "filePattern";
        internal const string XmlAttrFileSize = "fileSize";
        /// <summary>
        /// Abbreviated values such as "fcpr" and "ftype" are the stored text; the constant is the
        /// only link between the readable member name and what the XML contains.
        /// </summary>
        internal const string XmlAttrFileCompression = "fcpr";
        internal const string XmlAttrFileType = "fileType";
        internal const string XmlAttrFileVersion = "fileVersion";
        internal const string XmlAttrFollowupTime = "followupTime";
        internal const string XmlAttrForceModemChange = "remoteChange";
        internal const string XmlAttrFormat = "format";
        internal const string XmlAttrFormError = "formError";
        internal const string XmlAttrFrameType = "ftype";
        internal const string XmlAttrFunction = "function";
        internal const string XmlAttrFunctionInstance = "functionInstance";
        internal const string XmlAttrFwVersion = "firmware";
        internal const string XmlAttrGapTime = "gapTime";
        internal const string XmlAttrGroupFilled = "group";
        internal const string XmlAttrGroupName = "groupName";
        internal const string XmlAttrGuid = "guid";
        internal const string XmlAttrGuid3 = "guid3";
        internal const string XmlAttrHandshaking = "handshaking";
        internal const string XmlAttrIdentityNumber = "identityNumber";
        internal const string XmlAttrIgtMinTime = "igtMinTime";
        internal const string XmlAttrIndustryGroup = "industryGroup";
        internal const string XmlAttrInitialOffState = "initialOff";
        internal const string XmlAttrInitialOnState = "initialOn";
        internal const string XmlAttrInitialValue = "initValue";
        internal const string XmlAttrInterface = "interface";
        internal const string XmlAttrInterfaceNumber = "interfaceNumber";
        internal const string XmlAttrInterpolated = "interpolated";
        internal const string XmlAttrKlemme15End = "klemme15End";
        internal const string XmlAttrLeadTime = "leadTime";
        internal const string XmlAttrLeft = "left";
        internal const string XmlAttrLength = "length";
        internal const string XmlAttrLifeGuarding = "lifeGuarding";
        internal const string XmlAttrListen = "listen";
        internal const string XmlAttrLocale = "locale";
        internal const string XmlAttrLogEvents = "logEvents";
        internal const string XmlAttrLogicInverted = "inverted";
        internal const string XmlAttrManufacturerCode = "manufacturerCode";
        internal const string XmlAttrMask = "mask";
        internal const string XmlAttrMax = "max";
        internal const string XmlAttrMaxRelative = "relMax";
        internal const string XmlAttrMcc = "mcc";
        internal const string XmlAttrMeasureDevice = "measureDevice";
        internal const string XmlAttrMin = "min";
        internal const string XmlAttrMinRelative = "relMin";
        internal const string XmlAttrMnc = "mnc";
        internal const string XmlAttrMotorola = "isMotorola";
        internal const string XmlAttrMultiplexed = "multiplexed";
        internal const string XmlAttrMultiplexerOffset = "muxOffset";
        internal const string XmlAttrMultiplexerValue = "muxValue";
        internal const string XmlAttrMultiplexor = "multiplexor";
        /// <summary>
        /// Network interface attributes use short values; XmlAttrNdiMask is "mask", equal to
        /// XmlAttrMask above, so both constants address the same attribute name on whichever
        /// element they are applied to.
        /// </summary>
        internal const string XmlAttrNdiAddr = "addr";
        internal const string XmlAttrNdiBase = "base";
        internal const string XmlAttrNdiDefGW = "gw";
        internal const string XmlAttrNdiDhcp = "dhcp";
        internal const string XmlAttrNdiDns1 = "dns1";
        internal const string XmlAttrNdiDns2 = "dns2";
        internal const string XmlAttrNdiFBack = "fback";
        internal const string XmlAttrNdiMask = "mask";
        internal const string XmlAttrNdiSec = "sec";
        internal const string XmlAttrNdiSglClt = "sglclt";
        internal const string XmlAttrNetAvailable = "net";
        internal const string XmlAttrNoJ1939Form = "noJ1939Form";
        internal const string XmlAttrNoLongMsg = "noLongMsg";
        internal const string XmlAttrOffset = "offset";
        internal const string XmlAttrOrderedChg = "orderedChg";
        internal const string XmlAttrPackAlign = "palign";
        internal const string XmlAttrParity = "parity";
        internal const string XmlAttrPassword = "password";
        internal const string XmlAttrPeriod = "period";
        internal const string XmlAttrPhoneNumber = "phoneNumber";
        internal const string XmlAttrPid = "pid";
        internal const string XmlAttrPin = "pin";
        internal const string XmlAttrPointers = "pointers";
        internal const string XmlAttrPort = "port";
        internal const string XmlAttrPrescaler = "prescaler";
        internal const string XmlAttrPreTriggerRelative = "relPreTrigger";
        internal const string XmlAttrPretriggerSize = "pretriggerSize";
        internal const string XmlAttrPreTriggerTime = "pretriggerTime";
        internal const string XmlAttrProject = "project";
        /// <summary>
        /// XmlAttrProtLev starts with an upper-case letter, "PLev", unlike most attribute values
        /// here; any lookup of it must keep that case.
        /// </summary>
        internal const string XmlAttrProtLev = "PLev";
        internal const string XmlAttrProxy = "proxy";
        internal const string XmlAttrRaster = "raster";
        internal const string XmlAttrRate = "rate";
        internal const string XmlAttrReplace = "replace";
        internal const string XmlAttrRequestable = "requestable";
        internal const string XmlAttrRequiredQuality = "requiredQuality";
        internal const string XmlAttrResume = "resume";
        internal const string XmlAttrScalingUnit = "scalingUnit";
        internal const string XmlAttrSeedKey = "seedKey";
        internal const string XmlAttrSeedKeyType = "seedKeyType";
        internal const string XmlAttrSegCount = "segCnt";
        /// <summary>
        /// XmlAttrSelectionStrategy is stored as "networkSelection" and XmlAttrSesstionLimit as
        /// "sessionLimit"; when XML is edited by hand or in test data, the stored text must be
        /// used, not the member name.
        /// </summary>
        internal const string XmlAttrSelectionStrategy = "networkSelection";
        internal const string XmlAttrSendType = "sendType";
        internal const string XmlAttrSerNo = "serNo";
        internal const string XmlAttrSesstionLimit = "sessionLimit";
        internal const string XmlAttrSignal = "signal";
        /// <summary>
        /// This is a name pattern rather than a fixed name: string.Format(XmlAttrSKLib, 2) gives
        /// "SKLib2", so each index yields its own attribute name. Used unformatted, it would pass
        /// literal braces, which are not valid characters in an XML name.
        /// </summary>
        internal const string XmlAttrSKLib = "SKLib{0}";
        internal const string XmlAttrSlowRetryCount = "slowRetryCount";
        internal const string XmlAttrSlowRetryTime = "slowRetryTime";
        internal const string XmlAttrSmsCenter = "smsCenter";
        internal const string XmlAttrSource = "source";
        internal const string XmlAttrSpn = "spn";
        internal const string XmlAttrStartDelay = "startDelay";
        internal const string XmlAttrStartStopAll = "startStop";
        internal const string XmlAttrStartTime = "startTime";
        internal const string XmlAttrStartupTime = "startupTime";
        internal const string XmlAttrStationAddress = "stationAddress";
        internal const string XmlAttrStatus = "status";
        internal const string XmlAttrStopBits = "stopBits";
        internal const string XmlAttrStuffError = "stuffError";
        internal const string XmlAttrSubject = "subject";
        internal const string XmlAttrSysMsgType = "sysMsgType";
        internal const string XmlAttrSystemId = "systemId";
        internal const string XmlAttrTargetNumber = "targetNumber";
        internal const string XmlAttrTimeBase = "timeBase";
        internal const string XmlAttrTimeout = "timeout";
        internal const string XmlAttrTimeZone = "timeZone";
        internal const string XmlAttrTransfer = "transfer";
        internal const string XmlAttrTransport = "transport";
        internal const string XmlAttrUnit = "unit";
        internal const string XmlAttrUri = "uri";
        internal const string XmlAttrUseProt = "useProt";
        internal const string XmlAttrUsername = "user";
        internal const string XmlAttrUuid = "uuid";
        /// <summary>
        /// FTPS attributes use abbreviated values; XmlAttrFtpsRootCAinfo is "info", and the next
        /// constant, XmlNodeFtpsRootCA, has the capitalised value "RootCertificate" like the
        /// element names further down, even though it sits among the attribute constants.
        /// </summary>
        internal const string XmlAttrFtpsExplicitTls = "etls";
        internal const string XmlAttrFtpsVerSrvCert = "vscrt";
        internal const string XmlAttrFtpsVfySrvUri = "vsuri";
        internal const string XmlAttrFtpsRootCAinfo = "info";
        internal const string XmlAttrFtpsCredType = "cred";
        internal const string XmlNodeFtpsRootCA = "RootCertificate";
        internal const string XmlAttrValue = "value";
        internal const string XmlAttrVehicleSystem = "vehicleSystem";
        internal const string XmlAttrVehicleSystemInstance = "vehicleSystemInstance";
        internal const string XmlAttrVerbal = "verbal";
        internal const string XmlAttrVin = "vin";
        internal const string XmlAttrVIntf = "virtIntf";
        internal const string XmlAttrWakeOnKl15 = "wakeOnKl15";
        internal const string XmlAttrWlanKey = "key";
        internal const string XmlAttrWlanSsid = "ssid";
        internal const string XmlAttrXcpGw = "xgw";
        /// <summary>
        /// From here the values are mostly capitalised element names, while the attribute values
        /// above mostly start in lower case; the exceptions ("PLev" above, "odt", "ipv4" and
        /// "ipv4srv" below) must be matched exactly as written.
        /// </summary>
        internal const string XmlBitAnd = "BitAnd";
        internal const string XmlBitOr = "BitOr";
        internal const string XmlBitShift = "Shift";
        internal const string XmlBitXor = "BitXor";
        internal const string XmlBracket = "Bracket";
        /// <summary>
        /// XmlChannel and XmlEvChannel have the same text as SignalChannel and SignalEvChannel, so
        /// a node named "Channel" matches either constant.
        /// </summary>
        internal const string XmlChannel = "Channel";
        internal const string XmlEvChannel = "EChannel";
        internal const string XmlChannels = "Channels";
        internal const string XmlCommand = "Command";
        internal const string XmlCondition = "Condition";
        internal const string XmlConditionList = "ConditionList";
        internal const string XmlConfiguration = "Configuration";
        /// <summary>
        /// The plural names XmlConfigurations and XmlProjects carry a UniConf prefix
        /// ("UniConfConfigurations", "UniConfProjects"), while the singular XmlConfiguration and
        /// XmlProject do not, so appending "s" to a singular name does not give the plural.
        /// </summary>
        internal const string XmlConfigurations = "UniConfConfigurations";
        internal const string XmlConst = "Const";
        internal const string XmlConversion = "Conversion";
        /// <summary>
        /// XmlVelmerixProject is a prefix of XmlSummary's value "VelmerixProjectSummary"; a test
        /// such as StartsWith(XmlVelmerixProject) would accept both, so these names must be
        /// compared whole.
        /// </summary>
        internal const string XmlVelmerixProject = "VelmerixProject";
        internal const string XmlDaqListList = "DaqListList";
        internal const string XmlDataConversions = "DataConversions";
        internal const string XmlDataLogger = "DataLogger";
        internal const string XmlDataLoggerList = "DataLoggerList";
        internal const string XmlDataUpload = "DataUpload";
        internal const string XmlDevice = "Device";
        internal const string XmlDeviceList = "DeviceList";
        internal const string XmlDiv = "DIV";
        internal const string XmlEcuRaster = "EcuRaster";
        internal const string XmlElement = "Element";
        /// <summary>
        /// XmlElementList is "CcpElementList" and XmlOdtList is "CcpOdtList", while the item names
        /// "Element" and "odt" carry no such prefix; "odt" is also lower case, unlike the element
        /// names around it.
        /// </summary>
        internal const string XmlElementList = "CcpElementList";
        internal const string XmlEntry = "Entry";
        internal const string XmlExp = "Exp";
        internal const string XmlExpression = "Expression";
        internal const string XmlFilePath = "FilePath";
        internal const string XmlFilter = "Filter";
        internal const string XmlFilterList = "FilterList";
        internal const string XmlFormat = "Format";
        internal const string XmlFormats = "Formats";
        internal const string XmlFunction = "Function";
        internal const string XmlFunctionTree = "FunctionTree";
        internal const string XmlGroup = "Group";
        internal const string XmlGroupList = "GroupList";
        internal const string XmlGroups = "Groups";
        internal const string XmlInput = "Input";
        /// <summary>
        /// XmlInterface is "HardwareInterface", not "Interface", while XmlInterfaceList is
        /// "InterfaceList", so the list and item names differ by more than the List suffix.
        /// </summary>
        internal const string XmlInterface = "HardwareInterface";
        internal const string XmlInterfaceList = "InterfaceList";
        internal const string XmlLeft = "Left";
        internal const string XmlLower = "Lower";
        internal const string XmlMaskValueFilter = "MaskValueFilter";
        internal const string XmlMod = "MOD";
        internal const string XmlMul = "MUL";
        internal const string XmlNegative = "Negative";
        internal const string XmlNetwork = "Network";
        internal const string XmlNetworks = "Networks";
        /// <summary>
        /// XmlNodeIpv4 and XmlNodeIpv4Srv are lower-case element names, an exception among the
        /// capitalised element names around them.
        /// </summary>
        internal const string XmlNodeIpv4 = "ipv4";
        internal const string XmlNodeIpv4Srv = "ipv4srv";
        internal const string XmlNot = "NOT";
        internal const string XmlOdt = "odt";
        internal const string XmlOdtList = "CcpOdtList";
        internal const string XmlOffList = "OffList";
        internal const string XmlOnList = "OnList";
        internal const string XmlOptionalCommands = "OptionalCommands";
        internal const string XmlOptionalLev1Commands = "OptionalL1Commands";
        internal const string XmlOr = "OR";
        internal const string XmlOutput = "Output";
        internal const string XmlOutputList = "OutputList";
        internal const string XmlParameter = "Parameter";
        internal const string XmlParameterGroup = "ParameterGroup";
        internal const string XmlParameters = "Parameters";
        /// <summary>
        /// XmlPow is "POWER", the only upper-case operator name longer than three letters; "OR" is
        /// the only one shorter.
        /// </summary>
        internal const string XmlPow = "POWER";
        internal const string XmlPpp = "PPP";
        internal const string XmlProject = "Project";
        internal const string XmlProjects = "UniConfProjects";
        internal const string XmlRangeFilter = "RangeFilter";
        internal const string XmlRasterList = "RasterList";
        internal const string XmlRecordingConfiguration = "RecordingConfiguration";
        internal const string XmlRight = "Right";
        internal const string XmlSecondaryProcessing = "SecondaryProcessing";
        internal const string XmlSegmentation = "Segmentation";
        internal const string XmlSegmentations = "Segmentations";
        internal const string XmlSeries = "Series";
        internal const string XmlSeriesList = "SeriesList";
        internal const string XmlSignal = "Signal";
        internal const string XmlSignalList = "SignalList";
        internal const string XmlSignalSource = "SignalSource";
        internal const string XmlSignalSourceList = "SignalSourceList";
        internal const string XmlSimCard = "SimCard";
        internal const string XmlSource = "Source";
        internal const string XmlStatusFilter = "StatusFilter";
        internal const string XmlStorage = "Storage";
        internal const string XmlSub = "SUB";
        internal const string XmlSummary = "VelmerixProjectSummary";
        internal const string XmlSysMsgFilter = "SysMsgFilter";
        internal const string XmlTable = "Table";
        internal const string XmlTableRange = "TableRange";
        internal const string XmlTargets = "Targets";
        internal const string XmlTemporary = "Temporary";
        internal const string XmlTransport = "TransportConfiguration";
        internal const string XmlTransportList = "TransportConfigurationList";
        internal const string XmlTrigger = "Trigger";
        internal const string XmlTriggerList = "TriggerList";
        internal const string XmlUpper = "Upper";

        /// <summary>
        /// MQTT element names; short values such as "Scfg" are the stored text as they stand.
        /// </summary>
        internal const string XmlMqttServer = "Mqtt";
        internal const string XmlMqttLogin = "Login";
        internal const string XmlMqttCerts = "Certs";
        internal const string XmlMqttSCfg = "Scfg";

        /// <summary>
        /// XmlAttMPort, XmlAttMUsername and XmlAttMPassword repeat the texts of XmlAttrPort,
        /// XmlAttrUsername and XmlAttrEapPass, so each pair resolves to the same attribute name,
        /// and only the element they are read from tells them apart.
        /// </summary>
        internal const string XmlAttMHost = "host";
        internal const string XmlAttMPort = "port";
        internal const string XmlAttMPerm = "perm";
        internal const string XmlAttMProto = "proto";
        internal const string XmlAttMHBeat = "hbeat";
        internal const string XmlAttMUsername = "user";
        internal const string XmlAttMPassword = "pass";
        internal const string XmlAttMDevCert = "dct";
        internal const string XmlAttMTopic = "tp";
        internal const string XmlAttMPeriod = "pr";

        /// <summary>
        /// XmlAttrConnTUri repeats "uri" from XmlAttrUri, and XmlAttrConnTType is the plain "type";
        /// as with the other shared names, the element they are read from is what separates them.
        /// </summary>
        internal const string XmlNodeConnT = "ConnT";
        internal const string XmlAttrConnTType = "type";
        internal const string XmlAttrConnTUri = "uri";

        /// <summary>
        /// Version strings are kept as text with two decimal places. An ordinal comparison with
        /// "1.0" or "2" does not match, and string ordering is not numeric, so "10.00" sorts before
        /// "2.00".
        /// </summary>
        internal const string XmlVersion1_00 = "1.00";
        internal const string XmlVersionSummary = "2.00";
        internal const string XmlVersionSummaryExt = "3.00";
        #endregion
    }
}
