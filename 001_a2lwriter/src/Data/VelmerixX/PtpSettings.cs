/*
 * Holds PTP data of a gateway. PtpConfig reads the PTP_CFG keyword group and PtpInfo reads the
 * PTP_INFO group, both from the token list of a GATEWAY node. PtpInfo can also read a standalone
 * node whose tokens start directly with its values. Integers are parsed into wider types and cast
 * down to the property types, and any parse failure sets HasError, which Gateway turns into an
 * error for the whole gateway.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class PtpConfig : AbstractElement
    {
        internal const string TokenA2LName = "PTP_CFG";

        /// <summary>
        /// Four values follow the PTP_CFG keyword: active, domain, interval and timeout.
        /// </summary>
        private const int MinTokenNumber = 4;
        
        private const int PosActive = 0;
        private const int PosDomain = 1;
        private const int PosInterval = 2;
        private const int PosTimeout = 3;

        internal PtpConfig()
        {
        }

        public byte Timeout { get; internal set; }

        public sbyte Interval { get; internal set; }

        public byte Domain { get; internal set; }

        public byte Active { get; internal set; }
        
        internal int Parse(System.Collections.Generic.List<Token> token, int start)
        {
            // i is the first value token, and offsets 0 to 3 from it match the Pos constants.
            var i = start + 1;
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            if (token[i].TryParse(out byte b))
                Active = b;
            else
                HasError = true;
            if (token[i + 1].TryParse(out b))
                Domain = b;
            else
                HasError = true;
            // Interval is parsed as int and cast to sbyte, so negative values such as -3 are kept.
            // In the default unchecked context, 200 becomes -56.
            if (token[i + 2].TryParse(out int v))
                Interval = (sbyte) v;
            else
                HasError = true;
            if (token[i + 3].TryParse(out b))
                Timeout = b;
            else
                HasError = true;
            // Returns start + 3, for example 8 for a keyword at index 5.
            return start + MinTokenNumber - 1;
        }
    }

    public class PtpInfo : AbstractElement
    {
        internal const string TokenA2LName = "PTP_INFO";

        /// <summary>
        /// Fourteen values follow the PTP_INFO keyword, or begin the node in the standalone form.
        /// </summary>
        private const int MinTokenNumber = 14;

        private const int PosOffsetToMaster = 0;
        private const int PosMeanPathDelay = 1;
        private const int PosIsSynchronized = 2;
        private const int PosPtpTime = 3;
        private const int PosDelayMechanism = 4;
        private const int PosOwnUuid = 5;
        private const int PosGrandMasterUuid = 6;
        private const int PosGrandMasterPrio1 = 7;
        private const int PosGrandMasterClass = 8;
        private const int PosGrandMasterAccuracy = 9;
        private const int PosGrandMasterVariance = 10;
        private const int PosGrandMasterPrio2 = 11;
        private const int PosGrandMasterUtcOffset = 12;
        private const int PosGrandMasterTimeSource = 13;

        internal PtpInfo()
        {
        }

        public ushort OffsetToMaster { get; internal set; }

        public byte GrandMasterPrio1 { get; internal set; }

        public string GrandMasterUuid { get; internal set; }

        public byte DelayMechanism { get; internal set; }

        public uint PtpTime { get; internal set; }
        public byte IsSynchronized { get; internal set; }
        public string Uuid { get; internal set; }

        public byte GrandMasterClass { get; internal set; }
        public byte GrandMasterAccuracy { get; internal set; }

        public ushort GrandMasterVariance { get; internal set; }

        public byte GrandMasterPrio2 { get; internal set; }
        public ushort MeanPathDelay { get; internal set; }
        public byte GrandMasterUtcOffset { get; internal set; }
        public byte GrandMasterTimeSource { get; internal set; }

        internal int Parse(System.Collections.Generic.List<Token> token, int start)
        {
            // Values are read at offsets from i that equal the Pos constants, from offset 0 for
            // OffsetToMaster to offset 13 for GrandMasterTimeSource.
            int i = start + 1;
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            // Each integer is parsed as uint and cast down. In the default unchecked context,
            // 70000 stored in the ushort OffsetToMaster becomes 4464.
            if (token[i].TryParse(out uint u))
                OffsetToMaster = (ushort) u;
            else
                HasError = true;
            if (token[i + 1].TryParse(out u))
                MeanPathDelay = (ushort) u;
            else
                HasError = true;
            if (token[i + 2].TryParse(out u))
                IsSynchronized = (byte) u;
            else
                HasError = true;
            if (token[i + 3].TryParse(out u))
                PtpTime = u;
            else
                HasError = true;
            if (token[i + 4].TryParse(out u))
                DelayMechanism = (byte) u;
            else
                HasError = true;
            // The two UUIDs are kept as raw token text and never set HasError.
            Uuid = token[i + 5].Value;
            GrandMasterUuid = token[i + 6].Value;
            if (token[i + 7].TryParse(out u))
                GrandMasterPrio1 = (byte) u;
            else
                HasError = true;
            if (token[i + 8].TryParse(out u))
                GrandMasterClass = (byte) u;
            else
                HasError = true;
            if (token[i + 9].TryParse(out u))
                GrandMasterAccuracy = (byte) u;
            else
                HasError = true;
            if (token[i + PosGrandMasterVariance].TryParse(out u))
                GrandMasterVariance = (ushort)u;
            else
                HasError = true;
            if (token[i + PosGrandMasterPrio2].TryParse(out u))
                GrandMasterPrio2 = (byte)u;
            else
                HasError = true;
            if (token[i + PosGrandMasterUtcOffset].TryParse(out u))
                GrandMasterUtcOffset = (byte)u;
            else
                HasError = true;
            if (token[i + PosGrandMasterTimeSource].TryParse(out u))
                GrandMasterTimeSource = (byte)u;
            else
                HasError = true;
            // Returns start + 13; the standalone overload below ignores this value.
            return start + PosGrandMasterTimeSource;
        }

        /// <summary>
        /// Reads a node whose own tokens are the fourteen values, with no leading keyword.
        /// </summary>
        internal void Parse(A2LNode node)
        {
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }

            var token = node.Token;
            // Passing PosOffsetToMaster - 1, which is -1, makes i start at 0 in the list overload,
            // so its length check becomes token.Count < 14.
            Parse(token, PosOffsetToMaster - 1);
        }
    }
}
