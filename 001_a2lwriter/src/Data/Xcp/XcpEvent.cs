/*
 * Fills an XCP event from a node with eight fixed positional tokens, optional keyword/value pairs
 * after them, and optional DAQ_PACKED_MODE child blocks. A positional value that fails to parse
 * leaves its property unchanged without flagging an error. Only a token list shorter than eight
 * sets HasError, and that stops all further parsing.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public class XcpEvent : AbstractElement
    {
        /// <summary>
        /// Positions 0 to 7 hold name, short name, number, list type, max DAQ list, time cycle,
        /// time unit and priority, in that order.
        /// </summary>
        private const int MinTokenNumber = 8;
        private const int TokenPosName = 0;
        private const int TokenPosShortName = 1;
        private const int TokenPosNumber = 2;
        private const int TokenPosMaxDaqList = 4;
        private const int TokenPosListType = 3;
        private const int TokenPosTimeCycle = 5;
        private const int TokenPosTimeUnit = 6;
        private const int TokenPosPriority = 7;

        private const string TagPackedMode = "DAQ_PACKED_MODE";

        internal XcpEvent()
        {
        }

        #region Properties

        /// <summary>
        /// ComplementaryBypass and Consistency stay null when their keyword is absent or its value
        /// fails to parse, so absence is distinguishable from zero.
        /// </summary>
        public uint? ComplementaryBypass
        {
            get;
            set;
        }

        public XcpConsistency? Consistency
        {
            get;
            set;
        }

        public DaqListType ListType
        {
            get;
            set;
        }

        public byte MaxDaqList
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public uint Number
        {
            get;
            set;
        }

        public byte Priority
        {
            get;
            set;
        }

        public string ShortName
        {
            get;
            set;
        }

        public byte TimeCycle
        {
            get;
            set;
        }

        public byte TimeUnit
        {
            get;
            set;
        }

        public XcpEventPacked PackedMode
        {
            get; set;
        }

        #endregion

        #region Methods

        internal void Parse(A2LNode node)
        {
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }

            var tokenList = node.Token;

            Name = tokenList[TokenPosName].Value;
            ShortName = tokenList[TokenPosShortName].Value;

            if (tokenList[TokenPosNumber].TryParse(out uint eventNumber))
            {
                Number = eventNumber;
            }

            if (tokenList[TokenPosListType].TryParse(out DaqListType daqListType))
            {
                ListType = daqListType;
            }

            // The value is read as uint and narrowed to byte. In an unchecked context 300 becomes
            // 44.
            if (tokenList[TokenPosMaxDaqList].TryParse(out eventNumber))
            {
                MaxDaqList = (byte)eventNumber;
            }

            if (tokenList[TokenPosTimeCycle].TryParse(out eventNumber))
            {
                TimeCycle = (byte)eventNumber;
            }

            // Parsed into a TimeStampResolutionType and stored as that enum's numeric value.
            if (tokenList[TokenPosTimeUnit].TryParse(out TimeStampResolutionType timeStampResolution))
            {
                TimeUnit = (byte)timeStampResolution;
            }

            if (tokenList[TokenPosPriority].TryParse(out eventNumber))
            {
                Priority = (byte)eventNumber;
            }

            // Scans the tokens after the fixed eight. Each of the two recognised keywords consumes
            // the following token as its value, and any other token is passed over without a
            // report.
            for (int i = MinTokenNumber; i < tokenList.Count; i++)
            {
                if (tokenList[i].Value == "COMPLEMENTARY_BYPASS_EVENT_CHANNEL_NUMBER")
                {
                    i++;
                    if (tokenList[i].TryParse(out eventNumber))
                    {
                        ComplementaryBypass = eventNumber;
                    }
                }
                else if (tokenList[i].Value == "CONSISTENCY")
                {
                    i++;
                    if (tokenList[i].TryParse(out XcpConsistency consistency))
                    {
                        Consistency = consistency;
                    }
                }
            }

            // A later DAQ_PACKED_MODE replaces an earlier one. A block whose parse sets HasError
            // is dropped, so PackedMode keeps its previous value, or null if there is none. Other
            // child types only produce a log warning.
            foreach (var element in node.Elements)
            {
                switch (element.Type)
                {
                    case TagPackedMode:
                        {
                            var packedMode = new XcpEventPacked();
                            packedMode.Parse(element);
                            if (!packedMode.HasError)
                            {
                                PackedMode = packedMode;
                            }
                        }
                        break;

                    default:
                        LLog.Warn("Unknown tag '" + (element.Type ?? "--") + "' while parsing EVENT.");
                        break;
                }
            }
        }

        #endregion
    }
}
