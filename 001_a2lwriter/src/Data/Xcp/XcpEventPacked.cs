/*
 * Parses a DAQ_PACKED_MODE node. Four positional tokens give group mode, timestamp mode, mandatory
 * flag and sample count, and they are followed by any number of ALT_SAMPLE_COUNT value pairs
 * collected in order. Results are held in private fields and exposed through read-only properties.
 */
using System;
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public class XcpEventPacked : AbstractElement
    {
        #region fields

        internal const string GrpmMod_Element = "ELEMENT_GROUPED";
        internal const string GrpmMod_Event = "EVENT_GROUPED";
        internal const string TStmpMod_First = "STS_FIRST";
        internal const string TStmpMod_Last = "STS_LAST";
        internal const string PM_Optional = "OPTIONAL";
        internal const string PM_Mandatory = "MANDATORY";

        private const int MinTokenNumber = 4;
        private const string Tag_AltSplCount = "ALT_SAMPLE_COUNT";

        private PackedModeGroupMode groupMode;
        private PackedModeTimestamp timestamp;
        private PackedModeMandatory mandatory;
        private uint sampleCount;
        #endregion fields

        #region Properties

        public List<uint> AltSampleCounts
        {
            get;
        } = new List<uint>();

        public PackedModeGroupMode GroupMode => groupMode;
        public PackedModeTimestamp Timestamp => timestamp;
        public PackedModeMandatory Mandatory => mandatory;
        public uint SampleCount => sampleCount;

        #endregion Properties

        #region Methods

        internal void Parse(A2LNode node)
        {
            // A short token list sets HasError, but parsing still proceeds. Reading past the end
            // throws, the catch below logs it, and whatever was already assigned is kept. XcpEvent
            // discards a packed mode that has HasError set.
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
            }

            var index = 0;
            try
            {
                // The TryParse results are discarded, so an unreadable positional token raises no
                // error.
                _ = node.Token[index++].TryParse(out groupMode);
                _ = node.Token[index++].TryParse(out timestamp);
                _ = node.Token[index++].TryParse(out mandatory);
                _ = node.Token[index++].TryParse(out sampleCount);
                while (index < node.Token.Count)
                {
                    string type = node.Token[index++].Value;
                    // An unknown tag consumes only its own token. For example, "ALT_SAMPLE_COUNT 4
                    // FOO 7" adds 4, warns about FOO and then warns about 7.
                    if (type == Tag_AltSplCount)
                    {
                        if (node.Token[index++].TryParse(out uint value))
                        {
                            AltSampleCounts.Add(value);
                        }
                    }
                    else
                    {
                        LLog.Warn("Unknown tag '" + (type ?? "--") + "' while parsing DAQ_PACKED_MODE.");
                    }
                }
            }
            catch (Exception e)
            {
                // index has already been advanced past the token whose read failed, so the logged
                // position is one beyond it.
                LLog.Error((string.Format("Error parsing EVENT-PACKED_MODE at '{0}'.", index)), e);
            }
        }

        #endregion Methods
    }
}
