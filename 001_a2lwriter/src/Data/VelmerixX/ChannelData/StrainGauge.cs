/*
 * Reads a strain gauge setup from six tokens after its keyword: a bridge type name, three doubles
 * for k-factor, bridge factor and Poisson ratio, an unsigned resistance and a 64-bit Factor16. The
 * bridge name is turned into a number through a static lookup table. Parse returns the index of
 * the last token read.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class StrainGauge : AbstractElement
    {
        #region Fields

        private const int MinTokenNumber = 6;

        private const string TypeTextQuarter = "QUARTER";
        private const string TypeTextDiagonal = "DIAGONAL";
        private const string TypeTextHalf = "HALF";
        private const string TypeTextHalfTrans = "HALF_TRANSVERSE";
        private const string TypeTextFull = "FULL";
        private const string TypeTextFullTrans = "FULL_TRANSVERSE";
        private const string TypeTextQuarterFree = "QUARTER_FREE";
        private const string TypeTextHalfFree = "HALF_FREE";
        private const string TypeTextFullFree = "FULL_FREE";
        private const string TypeTextVelmerixQuarter = "VELMERIX_QUARTER";

        /// <summary>
        /// Built once for the type by InitBridgeType and shared by all instances; Parse only reads
        /// it.
        /// </summary>
        private static Dictionary<string, uint> bridgeType = InitBridgeType();

        #endregion Fields

        #region Constructors

        internal StrainGauge()
           : base()
        {
        }

        #endregion Constructors

        #region Properties

        public uint BridgeType { get; internal set; }
        public double KFactor { get; internal set; }
        public double BridgeFactor { get; internal set; }
        public double PoissonRatio { get; internal set; }
        public uint Resistance { get; internal set; }
        public ulong Factor16 { get; internal set; }

        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first values
            int i = start + 1;

            // Six tokens must follow the keyword; with fewer, start is returned and no property is
            // set.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            // The lookup uses the default ordinal string comparer, so the name must match exactly,
            // case included. An unknown name ends parsing at once with HasError set and start
            // returned, whereas a numeric failure lets parsing continue.
            if (!bridgeType.ContainsKey(token[i].Value))
            {
                HasError = true;
                return start;
            }

            // The increment inside the index moves i to the first numeric token, and each read
            // below advances it the same way. Example: HALF_TRANSVERSE gives BridgeType 3.
            BridgeType = bridgeType[token[i++].Value];

            double temp;

            if (token[i++].TryParse(out temp))
            {
                KFactor = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i++].TryParse(out temp))
            {
                BridgeFactor = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i++].TryParse(out temp))
            {
                PoissonRatio = temp;
            }
            else
            {
                HasError = true;
            }

            uint temp1;

            if (token[i++].TryParse(out temp1))
            {
                Resistance = temp1;
            }
            else
            {
                HasError = true;
            }

            ulong temp2;

            // Factor16 is read without an increment, so i stays on the last token; with the
            // keyword at 0 the method returns 6.
            if (token[i].TryParse(out temp2))
            {
                Factor16 = temp2;
            }
            else
            {
                HasError = true;
            }

            return 
                i;
        }

        private static Dictionary<string, uint> InitBridgeType()
        {
            return new Dictionary<string, uint>
            {
                {TypeTextQuarter, 0},
                {TypeTextDiagonal, 1},
                {TypeTextHalf, 2},
                {TypeTextHalfTrans, 3},
                {TypeTextFull, 4},
                {TypeTextFullTrans, 5},
                {TypeTextQuarterFree, 6},
                {TypeTextHalfFree, 7},
                {TypeTextFullFree, 8},
                {TypeTextVelmerixQuarter, 9}
            };
        }

        #endregion Methods
    }
}
