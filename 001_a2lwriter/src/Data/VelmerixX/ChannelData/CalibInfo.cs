/*
 * Reads calibration info from the three tokens after its keyword: a date kept as raw text, a
 * period and a name. It returns the index of the name token, which is the last one it read.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class CalibInfo : AbstractElement
    {
        #region Fields

        internal const string TokenA2LName = "CALIB_INFO";

        private const int MinTokenNumber = 3;

        private const int PosDate = 0;
        private const int PosPeriod = 1;
        private const int PosName = 2;

        #endregion Fields

        #region Properties

        // 0
        public string Date { get; internal set; }

        // 1
        public ushort Period { get; internal set; }

        // 2  STRING
        public string Name { get; internal set; }

        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first values
            int i = start + 1;

            // With fewer than three tokens after the keyword, start is returned unchanged and
            // nothing is set.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            Date = token[i].Value;

            uint temp;

            if (token[i + 1].TryParse(out temp))
            {
                // The period is parsed as uint and narrowed to ushort, so only values up to 65535
                // stay unchanged.
                Period = (ushort) temp;
            }
            else
            {
                HasError = true;
            }

            Name = token[i + 2].Value;

            return i + 2;
        }

        #endregion Methods
    }
}
