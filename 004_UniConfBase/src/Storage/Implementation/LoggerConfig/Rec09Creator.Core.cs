using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Helpers;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;
using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Diagnose;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// Creates a configuration in the Rec09 format for data logger: the constants, the state and the
    /// public members the other parts of the class work with.
    /// </summary>
    public partial class Rec09Creator : IMeasureCreator, IConfigCreator, IDisposable
    {
        #region constants

        /// <summary>Trigger, seed-key and bit-offset number meaning "none" (also "automatic" for a bit offset).</summary>
        private const int ProtocolNoTriggerSetting = 0xFF;

        /// <summary>Source address part of a J1939 identifier.</summary>
        private const uint J1939SourceMask = 0xFF;

        /// <summary>Destination address (PDU specific) part of a J1939 identifier.</summary>
        private const uint J1939DestinationMask = 0xFF00;

        /// <summary>Parameter group number part of a J1939 identifier.</summary>
        private const uint J1939PgnMask = 0x3FFFF00;

        /// <summary>Flag of an extended (29 bit) CAN identifier, as CanMessage keeps it.</summary>
        private const uint ExtendedCode = 0x80000000u;

        /// <summary>Flag of a CAN FD frame in a CAN identifier (bit 29).</summary>
        private const uint CanFdFrameFlag = 0x20000000u;

        /// <summary>Flag of a remote frame (bit 30; bit rate switch for a CAN FD frame).</summary>
        private const int RemoteFrameFlag = 1 << 30;

        /// <summary>J1939 address the logger claims (251, the J1939 preferred address of an on-board data logger).</summary>
        private const byte UniCan2ProCAAddress = 0xFB;

        /// <summary>Name of the J1939 controller application of a UniCAN 2.</summary>
        private const string UniCan2ProName = "UniCAN2";

        /// <summary>Name of the J1939 controller application of a UniCAN 3.</summary>
        private const string UniCan3Name = "UniCAN3";

        /// <summary>J1939 NAME of the logger: arbitrary address capable (bit 63), function 251 (bits 40 to 47).</summary>
        private const ulong UniCan2ProSaeName = 0x8000FB0000000000UL;

        /// <summary>System message identifier of a CAN error (system message type 1); bits 5 to 8 hold the interface, 0 to 4 the error.</summary>
        private const uint ErrorFrame = 0x61000000u;

        /// <summary>CAN error code: bit 0 error.</summary>
        private const uint ErrorBit0 = 0x0A;

        /// <summary>CAN error code: bus off.</summary>
        private const uint ErrorBusOff = 0x12;

        /// <summary>CAN error code: CRC error.</summary>
        private const uint ErrorCrc = 0x0C;

        /// <summary>First system message identifier of the GPS (system message type 2).</summary>
        private const uint MinGpsId = 0x62000000u;

        /// <summary>Last system message identifier of the GPS.</summary>
        private const uint MaxGpsId = 0x62FFFFFFu;

        /// <summary>Minimum size of the single-shot group (bytes).</summary>
        private const uint MinSizeShotGroup = 0x10000u;

        /// <summary>Maximum size of the single-shot group (relative: percent of the card).</summary>
        private const uint MaxSizeShotGroup = 10u;

        /// <summary>Highest number of signals, and of channels, a Rec09 configuration can hold (numbers have 12 bits).</summary>
        private const int MaxSignalNumbers = 4096;

        /// <summary>Term operation of a trigger list: the operand (condition number), negated if set.</summary>
        private const int TermOperand = 0;

        /// <summary>Term operation of a trigger list: AND of the two terms before it.</summary>
        private const int TermAnd = 1;

        /// <summary>Term operation of a trigger list: OR of the two terms before it.</summary>
        private const int TermOr = 2;

        /// <summary>Term operation of a trigger list: the constant true (false if negated).</summary>
        private const int TermConstant = 3;

        /// <summary>Name of the stream that holds the meta attributes beside the measurement configuration.</summary>
        private const string MetaStream = "MeasurementMeta";

        /// <summary>
        /// These are the names of the meta attributes written to the stream named by MetaStream.
        /// </summary>
        private const string MetaDescription = "Description";
        private const string MetaConfigUuid = "ConfigUuid";
        private const string MetaConfigPath = "ConfigPath";
        private const string MetaConfigContent = "ConfigContent";
        private const string MetaSigSrcDescription = "SigSrcDescription";
        private const string MetaSigSrcType = "SigSrcType";
        private const string MetaSigSrcSenderName = "SigSrcSenderName";
        private const string MetaSigSrcMessageName = "SigSrcMessageName";

        #endregion

        #region fields

        private IRec09ContentProvider provider;
        private IUcfsFactory factory;
        private IUcfsStream stream;
        private AesSupport aesSupp;
        private IDataLogger dataLogger;
        private RecordingConfiguration currentConfig;

        private readonly List<IRec09AttributeRecord> attributes = new List<IRec09AttributeRecord>();
        private readonly List<IRec09Record> recordList = new List<IRec09Record>();
        private long timeStamp;
        private DaqList currentDaq;

        /// <summary>
        /// Trigger records are keyed by the model trigger, so a trigger used in several places gets
        /// one record.
        /// </summary>
        private readonly Dictionary<ITrigger, IRec09TriggerRecord> trigger = new Dictionary<ITrigger, IRec09TriggerRecord>();
        private readonly Dictionary<int, IRec09SignalRecord> signals = new Dictionary<int, IRec09SignalRecord>();
        private readonly Dictionary<int, IRec09ChannelRecord> channels = new Dictionary<int, IRec09ChannelRecord>();
        private readonly Dictionary<uint, IRec09ConditionRecord> conditions = new Dictionary<uint, IRec09ConditionRecord>();
        private readonly Dictionary<uint, int> conditionNos = new Dictionary<uint, int>();
        private readonly Dictionary<uint, int> signalNos = new Dictionary<uint, int>();
        private readonly Dictionary<uint, int> groupNos = new Dictionary<uint, int>();
        private int conditionNo;

        /// <summary>Numbers of the channels, by channel, and of the signal records, by signal and DAQ list.</summary>
        private readonly Dictionary<object, int> numbers = new Dictionary<object, int>();

        private List<IRec09FilterRecord> filter = new List<IRec09FilterRecord>();
        /// <summary>
        /// Null outside the building of a filter list. Reset sets it back to null.
        /// </summary>
        private List<IRec09FilterRecord> tmpFilter;
        private readonly List<IRec09J1939TPRangeRecord> transportRecords = new List<IRec09J1939TPRangeRecord>();
        private readonly List<IRec09DtcRecord> dtcRecords = new List<IRec09DtcRecord>();
        private readonly Dictionary<uint, IRec09J1939CARecord> uniCanCA = new Dictionary<uint, IRec09J1939CARecord>();
        private readonly HashSet<int> j1939CanIntf = new HashSet<int>();
        private readonly HashSet<int> j1939CoexIntf = new HashSet<int>();
        private readonly HashSet<int> canInterfaces = new HashSet<int>();
        private readonly HashSet<int> ethInterfaces = new HashSet<int>();
        /// <summary>
        /// Conditions collected here still have their event channel filled in after all channels
        /// are numbered.
        /// </summary>
        private readonly List<IRec09ConditionRecord> fixupEvtChannelCond = new List<IRec09ConditionRecord>();

        private readonly List<ProtocolDevice> protDevs = new List<ProtocolDevice>();
        private readonly List<DaqList> daqLists = new List<DaqList>();
        private readonly Dictionary<DaqList, ProtocolDevice> daqListDevs = new Dictionary<DaqList, ProtocolDevice>();
        private readonly Dictionary<ISignal, List<ISignal>> signalToChannels = new Dictionary<ISignal, List<ISignal>>();
        private readonly Dictionary<int, uint> protocolIds = new Dictionary<int, uint>();
        private uint protocolId;
        /// <summary>
        /// These are the predefined XCP DAQ lists, with the byte count their measured elements take
        /// so far.
        /// </summary>
        private readonly Dictionary<DaqList, int> predefinedCount = new Dictionary<DaqList, int>();

        private readonly Dictionary<Pdu, uint> pduSysIds = new Dictionary<Pdu, uint>();
        private uint pduSysId;
        private readonly Dictionary<IFrameOrPdu, IList<Pdu>> pduFrameDict = new Dictionary<IFrameOrPdu, IList<Pdu>>();

        private Obd2Info obd2Info = new Obd2Info();
        private Gps gps;
        private uint gpsPollRate;
        private int apiLevel;
        private int apiLevel3;
        private bool bUnifGrpNo;

        private int seedKeyNo;
        private int sendGroupNo;
        private int signalNo;
        private int channelNo;
        private int virtualNo;
        private int upload;
        private int channelGroupNo;
        private int messageGroupNo = 8;
        private uint digitalNo = 28u;
        private byte singleShotCounter;

        private Dictionary<uint, IRec09GroupRecord> groups;
        private Dictionary<int, Collection<IRec09CanSendMessageRecord>> groupToMessages;
        private Dictionary<IRec09CanSendMessageRecord, List<IRec09CanSendElementRecord>> messageElements;

        #endregion

        #region constructors

        /// <summary>
        /// Makes the Rec09 records known to the UCFS registry, so that its factories answer them.
        /// </summary>
        static Rec09Creator()
        {
            // The static constructor runs once, before the first instance or static member is
            // used. CanHandle therefore finds the Rec09 factory already registered.
            IRec09ContentProvider.Register(UcfsRegistry.Instance);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rec09Creator"/> class; <see cref="CanHandle"/> binds it to a logger.
        /// </summary>
        public Rec09Creator()
        {
            // This is the default version. The property stays settable for the caller.
            ConfigVersion = new VelmerixVersion("1.00");
        }

        #endregion

        #region properties

        /// <inheritdoc />
        public VelmerixVersion ConfigVersion { get; set; }

        /// <summary>
        /// Determines if the configuration is taken over by the logger at once or only at its next update.
        /// </summary>
        public bool ImmediateUpdate { get; set; }

        /// <summary>
        /// Determines if the logger deletes its recorded data when it takes over the configuration.
        /// </summary>
        public bool DeleteData { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Tells if the creator can write the measurement configuration of the logger: a UCFS factory and the
        /// content provider of the measurement configuration (with the logger's key, if it is protected) exist.
        /// </summary>
        /// <param name="dataLogger">The logger.</param>
        /// <returns>True, if the creator is bound to the logger.</returns>
        public bool CanHandle(IDataLogger dataLogger)
        {
            // The factory is fetched again on every call. Binding to a new logger therefore
            // replaces the previous binding instead of adding to it.
            this.factory = UcfsRegistry.Instance.GetFactory(ResLoggerConfig.V0000);
            // Cleared on every call so that an unprotected logger never opens its stream with the
            // key of a protected logger bound earlier.
            this.aesSupp = null;
            if (this.factory != null)
            {
                try
                {
                    var isProtected = false;
                    AesCallbackDef callback = null;

                    var secureDevice = dataLogger as ISecureDevice;
                    if (secureDevice != null && secureDevice.IsProtected)
                    {
                        isProtected = true;
                        this.aesSupp = new AesSupport(secureDevice.Strength, (string)secureDevice.DevicePassword);
                        callback = new AesCallbackDef(this.aesSupp.GetKeyInfoCallback);
                    }

                    // The cast gives null for a provider of another kind, and CanHandle then
                    // answers false.
                    this.provider = this.factory.GetContentProvider(ResLoggerConfig.MeasurementConfig, isProtected, callback) as IRec09ContentProvider;
                    // The logger is bound only when the provider was obtained without an
                    // exception.
                    this.dataLogger = dataLogger;
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from building the key or the provider turns into a
                    // false answer instead of propagating.
                    this.provider = null;
                }
            }
            else
            {
                this.provider = null;
            }

            return this.provider != null;
        }

        /// <summary>
        /// Writes the measurement configuration of the logger to the stream <c>output?W#MeasurementConfig</c> and
        /// its meta attributes to the stream <c>output?W#MeasurementMeta</c> beside it.
        /// </summary>
        /// <param name="output">The location (URI) of the logger's card or file.</param>
        public void WriteConfiguration(string output)
        {
            if (this.provider == null)
            {
                // WriteConfiguration needs a successful CanHandle first, because the provider and
                // the logger come from it.
                throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionCanHandle);
            }

            // the requested mode and stream, if not given
            var modeQuery = ResLoggerConfig.Query + ResLoggerConfig.ModeWrite;
            // The mode is appended only when it is absent, so an output that already carries it
            // does not get it twice.
            if (!output.Contains(modeQuery))
            {
                output += modeQuery;
            }

            var modeFragment = ResLoggerConfig.Fragment + ResLoggerConfig.MeasurementConfig;
            // The stream fragment follows the same rule, and it is appended after the query so
            // that it stays the last part of the URI.
            if (!output.Contains(modeFragment))
            {
                output += modeFragment;
            }

            // Escaping happens after the mode and stream are appended. EscapeUriString leaves '?'
            // and '#' as they are, so the query and fragment still separate in the Uri below.
            output = Uri.EscapeUriString(output);

            var uri = new Uri(output, UriKind.RelativeOrAbsolute);
            if (this.aesSupp != null)
            {
                // A protected logger needs the same key callback for the stream that it needed for
                // the content provider.
                this.stream = this.factory.OpenStream(uri, true, new AesCallbackDef(this.aesSupp.GetKeyInfoCallback));
            }
            else
            {
                this.stream = this.factory.OpenStream(uri, false, null);
            }

            // When no stream opens, nothing is written and no exception is raised. The state of
            // the previous configuration is left untouched, because Reset has not run.
            if (this.stream == null)
            {
                return;
            }

            try
            {
                // Reset must come before Init so that records, numbers and counters of an earlier
                // write do not carry into this one. Reset also enters the predefined DAQ lists of
                // the bound logger afresh.
                Reset();
                SetStreamProperties();
                Init();
                WriteConfiguration(this.dataLogger);
            }
            finally
            {
                // Closing in finally releases the stream even when writing throws. Clearing the
                // field keeps Dispose from disposing it a second time.
                this.stream.Close();
                this.stream.Dispose();
                this.stream = null;
            }

            // A plain file holds one stream only: the meta attributes go beside the configuration on a card.
            if (!uri.IsAbsoluteUri || !uri.IsFile || !System.IO.File.Exists(uri.LocalPath))
            {
                // A reference made only of a query and a fragment keeps the scheme, authority and
                // path of uri. Only the mode and the stream name change, so the meta attributes
                // land on the same card as the configuration.
                WriteMeta(new Uri(uri, ResLoggerConfig.Query + ResLoggerConfig.ModeWrite + ResLoggerConfig.Fragment + MetaStream));
            }
        }

        /// <summary>
        /// Gives the numbers the last written configuration gave its signals, channels, conditions, triggers and groups.
        /// </summary>
        /// <returns>The numbering overview.</returns>
        public Rec09Overview GetRec09Overview()
        {
            // An overview exists only once a configuration has been set.
            if (this.currentConfig == null)
            {
                throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionConfiguration);
            }

            return Rec09OverviewFactory.GetRec09Overview(this);
        }

        /// <summary>
        /// Frees the state of the last written configuration.
        /// </summary>
        public void Dispose()
        {
            if (this.stream != null)
            {
                this.stream.Dispose();
                this.stream = null;
            }

            // The logger stays bound, so Reset enters its predefined lists again and the creator
            // can still write after Dispose.
            Reset();
            Init();
        }

        /// <summary>
        /// The current time as the records take it: microseconds since 1970-01-01 (UTC).
        /// </summary>
        private static long CurrentTime()
        {
            // Ticks count 100 ns steps, so dividing by 10 gives microseconds. For example, one
            // second after the epoch is 10,000,000 ticks, which gives 1,000,000 µs.
            return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks / 10;
        }

        /// <summary>
        /// Clears the state that <see cref="Init"/> leaves, so that one creator can write several configurations.
        /// </summary>
        private void Reset()
        {
            this.attributes.Clear();
            this.recordList.Clear();
            this.numbers.Clear();
            this.tmpFilter = null;
            this.currentDaq = null;
            this.predefinedCount.Clear();
            this.protocolId = 0;
            this.pduSysIds.Clear();
            this.pduSysId = 0;
            this.pduFrameDict.Clear();
            this.obd2Info = new Obd2Info();
            this.gps = null;
            this.gpsPollRate = 0;
            this.seedKeyNo = 0;
            this.sendGroupNo = 0;
            this.upload = 0;
            this.singleShotCounter = 0;
            this.groups = null;
            this.groupToMessages = null;
            this.messageElements = null;

            // The logger's own configuration is used first, with its project's configuration as
            // the fallback. Without a logger or any configuration, no predefined list is entered.
            var config = this.dataLogger == null ? null : this.dataLogger.Configuration ?? this.dataLogger.Project?.Configuration;
            if (config != null)
            {
                CountPredefinedLists(config);
            }
        }

        /// <summary>
        /// Enters every predefined DAQ list of the configuration's devices with no element in use yet;
        /// the channels on it then count the bytes of its elements up to the last one they measure.
        /// </summary>
        private void CountPredefinedLists(RecordingConfiguration config)
        {
            foreach (ISignalSource source in config.SignalSources)
            {
                foreach (IMeasureDevice device in source.Devices)
                {
                    var protocolDevice = device as ProtocolDevice;
                    // Devices that are not protocol devices, or that have no DAQ lists, cannot
                    // hold predefined lists and are skipped.
                    if (protocolDevice?.Daq?.DaqLists == null)
                    {
                        continue;
                    }

                    foreach (DaqList list in protocolDevice.Daq.DaqLists)
                    {
                        // A list reachable through more than one source or device is entered only
                        // once. Add would throw on a second entry of the same key.
                        if (list is XcpDaqList xcpList && xcpList.Predefined && !this.predefinedCount.ContainsKey(list))
                        {
                            // Zero means that no element of the list is counted yet.
                            this.predefinedCount.Add(list, 0);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
