/*
 * Holds the keyword strings that the XCP parsing classes compare token values and child node types
 * against, plus two tables mapping command keywords to enum values. XcpDaq, XcpDaqList and
 * XcpDaqEvent test token.Value or child.Type with ordinary string equality, so input must match
 * these spellings and upper case exactly. Initialize builds CommandTable and Lev1CommandTable,
 * each only while it is still null, so repeated calls keep the existing tables. Before Initialize
 * runs, both tables are null. The constructor is private, so the class acts only as a holder for
 * static members.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Xcp parameters:
    /// see "XCPonCAN for AE-Experts V1.2 , Version 1.3" and "ASAM MCD-1 XCP Parameter file V 1.7.0"
    /// </summary>
    class Xcp
    {
        #region Xcp extensions
        #region A2ML standard tags
        // BYTEORDER
        internal const string ByteOrderMsbFirst = "BYTE_ORDER_MSB_FIRST";
        /// <summary>
        /// Alternative byte-order keywords; only the text is stored here, and picking between them
        /// is left to the code that reads them.
        /// </summary>
        internal const string ByteOrderMsbLast = "BYTE_ORDER_MSB_LAST";
        // ADDRESS_GRANULARITY
        internal const string AddressGranularityByte = "ADDRESS_GRANULARITY_BYTE";
        /// <summary>
        /// Word and double-word alternatives to ADDRESS_GRANULARITY_BYTE, kept as separate keywords
        /// rather than a size value.
        /// </summary>
        internal const string AddressGranularityWord = "ADDRESS_GRANULARITY_WORD";
        internal const string AddressGranularityDword = "ADDRESS_GRANULARITY_DWORD";
        // SEED_AND_KEY_EXTERNAL_FUNCTION;
        internal const string SeedKeyFunction = "SEED_AND_KEY_EXTERNAL_FUNCTION";
        // COMMUNICATION_MODE_SUPPORTED
        internal const string CommunicationModeSupported = "COMMUNICATION_MODE_SUPPORTED";
            /// <summary>
            /// The extra indentation groups these keywords under CommunicationModeSupported for the
            /// reader; C# gives it no meaning, and they are ordinary members of Xcp.
            /// </summary>
            internal const string Block = "BLOCK";
            internal const string Slave = "SLAVE";
            internal const string Master = "MASTER";
            internal const string Interleaved = "INTERLEAVED";
        #endregion

        #region Transport Layer
        /// <summary>
        /// Keyword of the protocol layer block, kept apart from the DAQ keywords.
        /// </summary>
        internal const string ProtocolLayer = "PROTOCOL_LAYER";
        #endregion

        #region Xcp daq extension
            /// <summary>
            /// XcpDaq.Parse creates an XcpEvent for each child of this type, and
            /// XcpDaqEvent.ParseEventList treats a token with this value as the marker before each
            /// event number.
            /// </summary>
            internal const string Event = "EVENT";
                /// <summary>
                /// Indented under Event to show grouping only; nothing in the DAQ parsing here
                /// compares against it.
                /// </summary>
                internal const string Consistency = "CONSISTENCY";
            /// <summary>
            /// In XcpDaqEvent.Parse this token causes the child AVAILABLE_EVENT_LIST and
            /// DEFAULT_EVENT_LIST blocks to be read.
            /// </summary>
            internal const string Variable = "VARIABLE";
            /// <summary>
            /// Followed in the same token list by EVENT and number pairs, which XcpDaqEvent.Parse
            /// collects into FixedEvents.
            /// </summary>
            internal const string FixedEventList = "FIXED_EVENT_LIST";
                internal const string AvailableEvents = "AVAILABLE_EVENT_LIST";
                internal const string DefaultEvents = "DEFAULT_EVENT_LIST";
            /// <summary>
            /// These five flags are matched in XcpDaq.Parse among the tokens after the ten fixed
            /// ones: PRESCALER, RESUME, PID_OFF, DAQ_ALTERNATING and STORE_DAQ. Each sets its
            /// nullable property to true, stays null when absent, and any other word there is
            /// reported as an unknown tag.
            /// </summary>
            internal const string PrescalerSupported = "PRESCALER_SUPPORTED";
            internal const string ResumeSupported = "RESUME_SUPPORTED";
            internal const string PidOffSupported = "PID_OFF_SUPPORTED";
            /// <summary>
            /// XcpDaq.ParseStim looks for this among the tokens after the first two of a STIM block
            /// and sets BitStimSupported when found.
            /// </summary>
            internal const string BitStimSupported = "BIT_STIM_SUPPORTED";
                /// <summary>
                /// XcpDaqEvent names this block when it reports an unknown tag.
                /// </summary>
                internal const string DaqEvent = "DAQ_EVENT";
                /// <summary>
                /// Child node type for which XcpDaq.Parse builds an XcpDaqList, keeping it only
                /// when it parsed without error.
                /// </summary>
                internal const string DaqList = "DAQ_LIST";
                /// <summary>
                /// Child node type that XcpDaq.Parse hands to TimeStamp.Parse, storing the result
                /// only when it has no error.
                /// </summary>
                internal const string TimestampSupported = "TIMESTAMP_SUPPORTED";
                internal const string TimestampFixed = "TIMESTAMP_FIXED";
            /// <summary>
            /// In XcpDaqList.Parse, this keyword and MaxOdt, MaxOdtEntries, FirstPid and EventFixed
            /// each consume the next token as their value. MAX_ODT, MAX_ODT_ENTRIES and FIRST_PID
            /// are read as uint and cast to byte, so 300 would become 44.
            /// </summary>
            internal const string DaqListType = "DAQ_LIST_TYPE";
            /// <summary>
            /// Child node type routed by XcpDaq.Parse to ParseStim, which fills the stim
            /// granularity and entry size.
            /// </summary>
            internal const string Stim = "STIM";
            internal const string MaxDlc = "MAX_DLC";
            internal const string MaxOdt = "MAX_ODT";
            internal const string MaxOdtEntries = "MAX_ODT_ENTRIES";
            internal const string FirstPid = "FIRST_PID";
            internal const string EventFixed = "EVENT_FIXED";
            /// <summary>
            /// Child block of a DAQ list; XcpDaqList.Parse reads its ODT children into XcpOdt
            /// objects.
            /// </summary>
            internal const string Predefined = "PREDEFINED";
                internal const string Odt = "ODT";
                    /// <summary>
                    /// Indented under Odt to show nesting only; the DAQ list parsing here does not
                    /// compare against it.
                    /// </summary>
                    internal const string OdtEntry = "ODT_ENTRY";
            internal const string ComplementaryBypassEventChannelNumber = "COMPLEMENTARY_BYPASS_EVENT_CHANNEL_NUMBER";
            internal const string DaqAlternatingSupported = "DAQ_ALTERNATING_SUPPORTED";
            internal const string StoreDaqSupported = "STORE_DAQ_SUPPORTED";
        #endregion

        #region Xcp on TCP/IP or Xcp on UDP/IP
        /// <summary>
        /// Host name and address keywords for the TCP/IP and UDP/IP transport variants.
        /// </summary>
        internal const string HostName = "HOST_NAME";
        internal const string Address = "ADDRESS";
        #endregion

        #region Xcp for V1.0
        // TCP/IP
        internal const string IPv6Address = "IPV6";
        /// <summary>
        /// PacketAlignment names the block, and the three numbered keywords below are its
        /// alternative values of 8, 16 and 32.
        /// </summary>
        internal const string PacketAlignment = "PACKET_ALIGNMENT";
        internal const string PacketAl8 = "PACKET_ALIGNMENT_8";
        internal const string PacketAl16 = "PACKET_ALIGNMENT_16";
        internal const string PacketAl32 = "PACKET_ALIGNMENT_32";
        /// <summary>
        /// Keyword names for the broadcast, master and slave CAN identifiers; the identifier values
        /// themselves are parsed elsewhere.
        /// </summary>
        internal const string BroadcastId = "CAN_ID_BROADCAST";
        internal const string MasterId = "CAN_ID_MASTER";
        internal const string SlaveId = "CAN_ID_SLAVE";
        // CAN FD
        internal const string Baudrate = "BAUDRATE";
        /// <summary>
        /// Data-phase baudrate keyword, distinct from the plain BAUDRATE keyword above it.
        /// </summary>
        internal const string BaudrateFd = "CAN_FD_DATA_TRANSFER_BAUDRATE";
        internal const string SamplePoint = "SAMPLE_POINT";
        internal const string SecondarySamplePoint = "SECONDARY_SAMPLE_POINT";
        internal const string Tdc = "TRANSCEIVER_DELAY_COMPENSATION";
        internal const string SampleRate = "SAMPLE_RATE";
        internal const string BtlCycles = "BTL_CYCLES";
        internal const string Sjw = "SJW";
        internal const string SynchEdge = "SYNC_EDGE";
        internal const string MaxDlcRequired = "MAX_DLC_REQUIRED";
        // DAQ can specific
        internal const string MaxBusLoad = "MAX_BUS_LOAD";
        internal const string MaxBitRate = "MAX_BIT_RATE";
        internal const string MeasurementSplitAllowed = "MEASUREMENT_SPLIT_ALLOWED";
        #endregion

        #region Xcp V1.1
        /// <summary>
        /// DaqListCanId and EventCanId name CAN identifier assignments per DAQ list or event, and
        /// FIXED marks a fixed assignment.
        /// </summary>
        internal const string DaqListCanId = "DAQ_LIST_CAN_ID";
        internal const string EventCanId = "EVENT_CAN_ID_LIST";
        internal const string Fixed = "FIXED";
        #endregion

        #region Xcp V1.2 CAN FD (see ASAM MCD-1 XCPonCAN-Parameters V1.7.0.doc)
        // global
        internal const string XcpOnCan = "XCP_ON_CAN";
        /// <summary>
        /// Top-level transport block names; the registered keyword is what
        /// TransportLayer.CreateAndParse compares with node.Type.
        /// </summary>
        internal const string CanFdBlock = "CAN_FD";
        internal const string XcpOnTcp = "XCP_ON_TCP_IP";
        internal const string XcpOnUdp = "XCP_ON_UDP_IP";
        // structured parameter
        internal const string EntryGranularityByte = "GRANULARITY_ODT_ENTRY_SIZE_DAQ_BYTE";
        internal const string EntryGranularityStimByte = "GRANULARITY_ODT_ENTRY_SIZE_STIM_BYTE";
        internal const string EntryGranularityWord = "GRANULARITY_ODT_ENTRY_SIZE_DAQ_WORD";
        internal const string EntryGranularityStimWord = "GRANULARITY_ODT_ENTRY_SIZE_STIM_WORD";
        internal const string EntryGranularityDword = "GRANULARITY_ODT_ENTRY_SIZE_DAQ_DWORD";
        internal const string EntryGranularityStimDword = "GRANULARITY_ODT_ENTRY_SIZE_STIM_DWORD";
        internal const string EntryGranularityDlong = "GRANULARITY_ODT_ENTRY_SIZE_DAQ_DLONG";
        internal const string EntryGranularityStimDlong = "GRANULARITY_ODT_ENTRY_SIZE_STIM_DLONG";
        // DAQ_CONFIG_TYPE of slave
        internal const string Static = "STATIC";
        internal const string Dynamic = "DYNAMIC";
        internal const string Daq = "DAQ";
        // OPTIMISATION_TYPE
        internal const string OptimisationDefault = "OPTIMISATION_TYPE_DEFAULT";
        internal const string OptimisationType16 = "OPTIMISATION_TYPE_ODT_TYPE_16";
        internal const string OptimisationType32 = "OPTIMISATION_TYPE_ODT_TYPE_32";
        internal const string OptimisationType64 = "OPTIMISATION_TYPE_ODT_TYPE_64";
        internal const string OptimisationAlignment = "OPTIMISATION_TYPE_ODT_TYPE_ALIGNMENT";
        internal const string OptimisationEntrySize = "OPTIMISATION_TYPE_MAX_ENTRY_SIZE";
        // ADDRESS_EXTENSION
        internal const string AddressExtensionFree = "ADDRESS_EXTENSION_FREE";
        internal const string AddressExtensionOdt = "ADDRESS_EXTENSION_ODT";
        internal const string AddressExtensionDaq = "ADDRESS_EXTENSION_DAQ";
        // IDENTIFICATION_FIELD
        internal const string IdAbsolute = "IDENTIFICATION_FIELD_TYPE_ABSOLUTE";
        internal const string IdRelativeByte = "IDENTIFICATION_FIELD_TYPE_RELATIVE_BYTE";
        internal const string IdRelativeWord = "IDENTIFICATION_FIELD_TYPE_RELATIVE_WORD";
        internal const string IdRelativeWordAligned = "IDENTIFICATION_FIELD_TYPE_RELATIVE_WORD_ALIGNED";
        // OVERLOAD_INDICATION
        internal const string NoOverload = "NO_OVERLOAD_INDICATION";
        internal const string OverloadPid = "OVERLOAD_INDICATION_PID";
        internal const string OverloadEvent = "OVERLOAD_INDICATION_EVENT";
        // TIMESTAMP_MODE
        internal const string NoTimestamp = "NO_TIME_STAMP";
        internal const string SizeByte = "SIZE_BYTE";
        internal const string SizeWord = "SIZE_WORD";
        internal const string SizeDword = "SIZE_DWORD";
        // TIMESTAMP_TICKS
        internal const string Unit1ns = "UNIT_1NS";
        internal const string Unit10ns = "UNIT_10NS";
        internal const string Unit100ns = "UNIT_100NS";
        internal const string Unit1us = "UNIT_1US";
        internal const string Unit10us = "UNIT_10US";
        internal const string Unit100us = "UNIT_100US";
        internal const string Unit1ms = "UNIT_1MS";
        internal const string Unit10ms = "UNIT_10MS";
        internal const string Unit100ms = "UNIT_100MS";
        internal const string Unit1s = "UNIT_1S";
        internal const string Unit1ps = "UNIT_1PS";
        internal const string Unit10ps = "UNIT_10PS";
        internal const string Unit100ps = "UNIT_100PS";
        // DAQ_LIST_TYPE
        internal const string DaqStim = "DAQ_STIM";
        // identification field optional 
        internal const string Single = "SINGLE";
        internal const string Dual = "DUAL";
        internal const string Triple = "TRIPLE";
        // attributes
        internal const string On = "ON";
        internal const string Off = "OFF";
        // packet mode
        internal const string AttDLPackedModeSuppd = "DAQ_PACKED_MODE_SUPPORTED";
        /// <summary>
        /// The block keyword comes first, followed by its grouping, timestamp-position, optional or
        /// mandatory attributes and sample-count tag.
        /// </summary>
        internal const string BlkDaqPackedMode = "DAQ_PACKED_MODE";
        internal const string AttDPMElementGrouped = "ELEMENT_GROUPED";
        internal const string AttDPMEventGrouped = "EVENT_GROUPED";
        internal const string AttDPMTimestampOfLast = "STS_LAST";
        internal const string AttDPMTimestampOfFirst = "STS_FIRST";
        internal const string AttDPMOptional = "OPTIONAL";
        internal const string AttDPMMandatory = "MANDATORY";
        internal const string TagDPMAltSampleCt = "ALT_SAMPLE_COUNT";
        // time correlation
        internal const string TimeCorrelation = "TIME_CORRELATION";
        #endregion
        #endregion

        /// <summary>
        /// Maps level-one command keywords to Lev1CommandCode; it is null until Initialize builds
        /// it.
        /// </summary>
        internal static Dictionary<string, Lev1CommandCode> Lev1CommandTable;

        /// <summary>
        /// Private, so no Xcp objects are created and every member is reached statically.
        /// </summary>
        Xcp()
        { }

        /// <summary>
        /// Maps command keywords to CommandCode; it is null until Initialize runs.
        /// </summary>
        internal static Dictionary<string, CommandCode> CommandTable { get; set; }

        internal static void Initialize()
        {
            // The null check makes Initialize repeatable: a second call keeps the existing table,
            // including any changes made since.
            if (Xcp.CommandTable == null)
            {
                // Keys are exact upper-case keywords, and the default string comparer is
                // case-sensitive, so "get_id" finds nothing. A duplicate key in this initializer
                // would throw ArgumentException when it runs.
                Xcp.CommandTable = new Dictionary<string, CommandCode>()
                {
                    {"GET_COMM_MODE_INFO", CommandCode.GetCommModeInfo},
                    {"GET_ID", CommandCode.GetId},
                    {"SET_REQUEST", CommandCode.SetRequest},
                    {"GET_SEED", CommandCode.GetSeed},
                    {"UNLOCK", CommandCode.Unlock},
                    {"SET_MTA", CommandCode.SetMta},
                    {"UPLOAD", CommandCode.Upload},
                    {"SHORT_UPLOAD", CommandCode.ShortUpload},
                    {"BUILD_CHECKSUM", CommandCode.BuildChecksum},
                    {"TRANSPORT_LAYER_CMD", CommandCode.TransportLayerCmd},
                    {"USER_CMD", CommandCode.UserCmd},
                    {"DOWNLOAD", CommandCode.Download},
                    {"DOWNLOAD_NEXT", CommandCode.DownloadNext},
                    {"DOWNLOAD_MAX", CommandCode.DownloadMax},
                    {"SHORT_DOWNLOAD", CommandCode.ShortDownload},
                    {"MODIFY_BITS", CommandCode.ModifyBits},
                    {"SET_CAL_PAGE", CommandCode.SetCalPage},
                    {"GET_CAL_PAGE", CommandCode.GetCalPage},
                    {"GET_PAG_PROCESSOR_INFO", CommandCode.GetPagProcessorInfo},
                    {"GET_SEGMENT_INFO", CommandCode.GetSegmentInfo},
                    {"GET_PAGE_INFO", CommandCode.GetPageInfo},
                    {"SET_SEGMENT_MODE", CommandCode.SetSegmentMode},
                    {"GET_SEGMENT_MODE", CommandCode.GetSegmentMode},
                    {"COPY_CAL_PAGE", CommandCode.CopyCalPage},
                    {"CLEAR_DAQ_LIST", CommandCode.ClearDaqList},
                    {"SET_DAQ_PTR", CommandCode.SetDaqPtr},
                    {"WRITE_DAQ", CommandCode.WriteDaq},
                    {"SET_DAQ_LIST_MODE", CommandCode.SetDaqListMode},
                    {"GET_DAQ_LIST_MODE", CommandCode.GetDaqListMode},
                    {"START_STOP_DAQ_LIST", CommandCode.StartStopDaqList},
                    {"START_STOP_SYNCH", CommandCode.StartStopSynch},
                    {"GET_DAQ_CLOCK", CommandCode.GetDaqClock},
                    {"READ_DAQ", CommandCode.ReadDaq},
                    {"GET_DAQ_PROCESSOR_INFO", CommandCode.GetDaqProcessorInfo},
                    {"GET_DAQ_RESOLUTION_INFO", CommandCode.GetDaqResolutionInfo},
                    {"GET_DAQ_LIST_INFO", CommandCode.GetDaqListInfo},
                    {"GET_DAQ_EVENT_INFO", CommandCode.GetDaqEventInfo},
                    {"FREE_DAQ", CommandCode.FreeDaq},
                    {"ALLOC_DAQ", CommandCode.AllocDaq},
                    {"ALLOC_ODT", CommandCode.AllocOdt},
                    {"ALLOC_ODT_ENTRY", CommandCode.AllocOdtEntry},
                    {"PROGRAM_START", CommandCode.ProgramStart},
                    {"PROGRAM_CLEAR", CommandCode.ProgramClear},
                    {"PROGRAM", CommandCode.Program},
                    {"PROGRAM_RESET", CommandCode.ProgramReset},
                    {"GET_PGM_PROCESSOR_INFO", CommandCode.GetPgmProcessorInfo},
                    {"GET_SECTOR_INFO", CommandCode.GetSectorInfo},
                    {"PROGRAM_PREPARE", CommandCode.ProgramPrepare},
                    {"PROGRAM_FORMAT", CommandCode.ProgramFormat},
                    {"PROGRAM_NEXT", CommandCode.ProgramNext},
                    {"PROGRAM_MAX", CommandCode.ProgramMax},
                    {"PROGRAM_VERIFY", CommandCode.ProgramVerify},
                    {"WRITE_DAQ_MULTIPLE", CommandCode.WriteDaqMultiple},
                    {"TIME_CORRELATION_PROPERTIES", CommandCode.TimeCorrelationProperties},
                    {"DTO_CTR_PROPERTIES", CommandCode.DtoCtrProperties}
                };
            }

            // Checked separately from CommandTable, so either table is built on its own if only
            // that one is still null.
            if (Xcp.Lev1CommandTable == null)
            {
                // Holds five level-one keywords, separate from the main command table.
                Xcp.Lev1CommandTable = new Dictionary<string, Lev1CommandCode>()
                {
                    {"GET_VERSION", Lev1CommandCode.GetVersion},
                    {"SET_DAQ_PACKED_MODE", Lev1CommandCode.SetDaqPackedMode},
                    {"GET_DAQ_PACKED_MODE", Lev1CommandCode.GetDaqPackedMode},
                    {"SW_DBG_COMMAND_SPACE", Lev1CommandCode.SwDbgCommandSpace},
                    {"POD_COMMAND_SPACE", Lev1CommandCode.PodCommandSpace}
                };
            }
        }
    }
}
