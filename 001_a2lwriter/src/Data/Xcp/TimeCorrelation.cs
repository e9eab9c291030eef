/*
 * Parses a TIME_CORRELATION block together with its CLOCK sub-blocks, plus the separate timestamp
 * description in TimeStamp. TimeCorrelation reads a DAQ timestamp relation and builds one
 * TimeCorrelationClock for each CLOCK child; a clock that fails to parse is left out. Each Parse
 * reads its tokens by position inside a try, so reading past the end is reported with the count of
 * tokens consumed. Most typed values are parsed with their success ignored, so an unreadable token
 * leaves its field as it was.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// Parse can be called on a new object only once with a meaningful result, because Clocks is
    /// never cleared and keeps adding.
    /// </summary>
    public class TimeCorrelation : AbstractElement
    {
        private const int MinTokenNumber = 2;
        private DaqTimestampRelation daqTimestamps;

        /// <summary>
        /// There is no setter; the value is written only by Parse through the backing field.
        /// </summary>
        public DaqTimestampRelation DaqTimestamps { get => daqTimestamps; }

        internal void Parse(A2LNode node)
        {
            const bool retVal = true;
            // A short token list is reported but does not stop the parse; the read below then
            // fails and adds a second error from the catch.
            if (node.Token.Count < MinTokenNumber)
            {
                HasError |= retVal;
                string error = string.Format(CultureInfo.InvariantCulture,
                                                A2l.ErrorRequiredTokenLineFile,
                                                node.Type, node.Token[0].Line, node.Token[0].File);
                A2LError errorObj = new A2LError(node.Token[0].Line
                                              , node.Token[0].File
                                              , error);
                A2LParser.Instance.AddError(errorObj);
            }
            // Tracks the last token index read, so the catch can say how far parsing got.
            int tknCount = 0;
            try
            {
                // The pre-increment reads token 1, not token 0, and an unreadable value leaves the
                // relation at its default.
                node.Token[++tknCount].TryParse(out daqTimestamps);

                foreach (A2LNode subNode in node.Elements)
                {
                    if (subNode.Type == BlockClock)
                    {
                        var clock = new TimeCorrelationClock();
                        clock.Parse(subNode);
                        // A clock with errors is dropped, while the other clocks are still kept.
                        if (!clock.HasError)
                            Clocks.Add(clock);
                    }
                    else
                    {
                        // Unknown children only produce a log warning, not a parser error, so they
                        // do not appear in the A2LParser error list.
                        LLog.Warn("Unknown tag '" + (subNode.Type ?? "--") + "' while parsing TIME_CORRELATION.");
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including one thrown from a clock's Parse, marks the whole
                // element bad and stops further children from being read.
                HasError |= retVal;
                string error = string.Format(CultureInfo.InvariantCulture,
                                                A2l.ErrorParsingTokenLineFile,
                                                node.Type, node.Token[0].Line, node.Token[0].File, tknCount);
                A2LError errorObj = new A2LError(node.Token[0].Line
                                              , node.Token[0].File
                                              , error);
                A2LParser.Instance.AddError(errorObj);
            }
        }

        /// <summary>
        /// The getter-only list is created with the object, so it is never null even when no CLOCK
        /// block exists.
        /// </summary>
        public List<TimeCorrelationClock> Clocks { get; } = new List<TimeCorrelationClock>();
        /// <summary>
        /// These constants hold the keyword texts for relations, clock sources, readability, sync
        /// features, epochs and native timestamp sizes.
        /// </summary>
        internal const string TsRel_SlaveClock = "XCP_SLAVE_CLOCK";
        internal const string TsRel_EcuClock = "ECU_CLOCK";

        internal const string ClSrc_XcpSlave = "XCP_SLAVE_CLOCK";
        internal const string ClSrc_Ecu = "ECU_CLOCK";
        internal const string ClSrc_XcpSlaveGM = "XCP_SLAVE_GRANDMASTER_CLOCK";
        internal const string ClSrc_EcuGM = "ECU_GRANDMASTER_CLOCK";

        internal const string ClRd_Random = "RANDOMLY_READABLE";
        internal const string ClRd_Limited = "LIMITED_READABLE";
        internal const string ClRd_NotRd = "NOT_READABLE";

        internal const string SynFt_UnSupp = "SYN_UNSUPPORTED";
        internal const string SynFt_SynChr = "SYNCHRONIZATION_ONLY";
        internal const string SynFt_SynT = "SYNTONIZATION_ONLY";
        internal const string SynFt_All = "SYN_ALL";

        internal const string Epoch_Atomic = "ATOMIC_TIME";
        internal const string Epoch_Utc = "UNIVERSAL_COORDINATED_TIME";
        internal const string Epoch_Arb = "ARBITRARY";

        internal const string NativeTsSize_Four = "SIZE_FOUR_BYTE";
        internal const string NativeTsSize_Eight = "SIZE_EIGHT_BYTE";

        internal const string BlockClock = "CLOCK";
    }

    /// <summary>
    /// Holds one CLOCK entry: an eight-byte clock id followed by six typed fields, with an optional
    /// TIMESTAMP_CHARACTERIZATION child.
    /// </summary>
    public class TimeCorrelationClock : AbstractElement
    {
        /// <summary>
        /// Fourteen tokens means eight id bytes plus source, readability, sync features, quality,
        /// maximum timestamp value and epoch.
        /// </summary>
        private const int MinTokenNumber = 14;
        private const string BlockTsChar = "TIMESTAMP_CHARACTERIZATION";
        private const int ClockIdSize = 8;
        /// <summary>
        /// The array is fixed at eight bytes and filled in place, so a byte that fails to parse
        /// keeps its earlier value, 0 on a new object.
        /// </summary>
        private readonly byte[] clockId = new byte[ClockIdSize];

        /// <summary>
        /// The getter hands out the internal array itself, so changes made through it change this
        /// clock.
        /// </summary>
        public byte[] ClockID { get => clockId; }
        public XcpClockSource ClockSource { get => clockSource; }
        public XcpClockReadability Readability { get => readability; }
        public XcpSynchFeature SynchFeatures { get => synchFeatures; }
        public byte Quality { get => quality; }
        public uint TimestampTicks { get => timestampTicks; }
        public TimeStampResolutionType TimestampUnit { get => timestampUnit; }
        public NativeTimestampSize TimestampSize { get => timestampSize; }
        public ulong MaxTimestampVal { get => maxTimestampVal; }
        public XcpEpoch Epoch { get => epoch; }

        XcpClockSource clockSource;
        XcpClockReadability readability;
        XcpSynchFeature synchFeatures;
        byte quality;
        uint timestampTicks;
        TimeStampResolutionType timestampUnit;
        NativeTimestampSize timestampSize;
        ulong maxTimestampVal;
        XcpEpoch epoch;
        internal void Parse(A2LNode node)
        {
            const bool retVal = true;
            int tknCount;
            // As in TimeCorrelation, a short list is reported and the positional reads then throw
            // into the catch.
            if (node.Token.Count < MinTokenNumber)
            {
                HasError |= retVal;
                string error = string.Format(CultureInfo.InvariantCulture,
                                                A2l.ErrorRequiredTokenLineFile,
                                                node.Type, node.Token[0].Line, node.Token[0].File);
                A2LError errorObj = new A2LError(node.Token[0].Line
                                              , node.Token[0].File
                                              , error);
                A2LParser.Instance.AddError(errorObj);
            }
            tknCount = 0;
            try
            {
                // Tokens 0 to 7 become the id bytes in order; tknCount then points at token 8.
                for (int i = 0; i < ClockIdSize; i++)
                {
                    if (node.Token[tknCount++].TryParse(out byte id))
                    {
                        clockId[i] = id;
                    }
                }
                // Tokens 8 to 13 are read in the fixed order source, readability, sync features,
                // quality, maximum timestamp value, epoch.
                node.Token[tknCount++].TryParse(out clockSource);
                node.Token[tknCount++].TryParse(out readability);
                node.Token[tknCount++].TryParse(out synchFeatures);
                node.Token[tknCount++].TryParse(out quality);
                // The maximum timestamp value is read as ulong, while the tick count is uint.
                node.Token[tknCount++].TryParse(out maxTimestampVal);
                node.Token[tknCount++].TryParse(out epoch);

                foreach (A2LNode subNode in node.Elements)
                {
                    if (subNode.Type == BlockTsChar)
                    {
                        // A TIMESTAMP_CHARACTERIZATION with fewer than three tokens is skipped
                        // silently, leaving ticks, unit and size at their defaults.
                        if (subNode.Token.Count >= 3)
                        {
                            // Tick
                            int subTknCount = 0;
                            // The tokens are read as ticks, unit and size, in that order.
                            subNode.Token[subTknCount++].TryParse(out timestampTicks);
                            subNode.Token[subTknCount++].TryParse(out timestampUnit);
                            subNode.Token[subTknCount++].TryParse(out timestampSize);
                        }
                    }
                    else
                    {
                        LLog.Warn("Unknown tag '" + (subNode.Type ?? "--") + "' while parsing TIMESTAMP_CHARACTERIZATION.");
                    }
                }
            }
            catch (Exception)
            {
                // tknCount in the message shows how many clock tokens were read before the
                // failure.
                HasError |= retVal;
                string error = string.Format(CultureInfo.InvariantCulture,
                                                A2l.ErrorParsingTokenLineFile,
                                                node.Type, node.Token[0].Line, node.Token[0].File, tknCount);
                A2LError errorObj = new A2LError(node.Token[0].Line
                                              , node.Token[0].File
                                              , error);
                A2LParser.Instance.AddError(errorObj);
            }
        }

    }

    /// <summary>
    /// Reads a timestamp description: ticks, size and resolution at fixed positions, then an
    /// optional TIMESTAMP_FIXED flag.
    /// </summary>
    public class TimeStamp : AbstractElement
    {
        private const int MinTokenNumber = 3;
        private const int TokenPosTicks = 0;
        #region constructor
        internal TimeStamp()
        {
        }
        #endregion
        private const int TokenPosSize = 1;
        private const int TokenPosResolution = 2;

        #region public methods
        internal void Parse(A2LNode node)
        {
            const bool res = true;
            // With fewer than three tokens the element is marked bad and nothing is read.
            if(!node.CheckTokens(MinTokenNumber))
            {
                HasError |= res;
                return ;
            }
            IList<Token> tkns = node.Token;

            // Each of the three values is kept only if it parses; otherwise the property keeps its
            // default.
            if (tkns[TokenPosTicks].TryParse(out uint val))
            {
                Ticks = val;
            }

            // The size comes before the resolution in the token order, the reverse of the CLOCK
            // characterization above.
            if (tkns[TokenPosSize].TryParse(out TimeStampSizeType sizeRes))
            {
                Size = sizeRes;
            }

            if (tkns[TokenPosResolution].TryParse(out TimeStampResolutionType resolutionRes))
            {
                Resolution = resolutionRes;
            }   

            // The flag may appear anywhere after the three values, and other tokens there are
            // ignored.
            for (int i = MinTokenNumber; i < tkns.Count; i++)
            {
                if (tkns[i].Value == "TIMESTAMP_FIXED")
                {
                    Fixed = true;
                }
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// Fixed is only ever set to true, and stays null when TIMESTAMP_FIXED is absent.
        /// </summary>
        public bool? Fixed { get; set; }
        public TimeStampResolutionType Resolution { get; set; }
        public TimeStampSizeType Size { get; set; }
        public uint Ticks { get; set; }
        #endregion
    }
}
