/*
 * Reads a sensor description from eight tokens, by position, after its keyword: sensor and range
 * enums, an unsigned R0, three doubles A, B and C, a numeric id and an id text. Each field that
 * fails to parse sets HasError while the rest are still read; only a short token list stops
 * parsing early.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class Ptmm : AbstractElement
    {
        #region Fields

        /// <summary>
        /// Eight is the highest position, PosIdText, plus one, so the check below keeps every index
        /// from i to i + 7 inside the list.
        /// </summary>
        private const int MinTokenNumber = 8;

        private const int PosSensor = 0;
        private const int PosRange = 1;
        private const int PosR0 = 2;
        private const int PosA = 3;
        private const int PosB = 4;
        private const int PosC = 5;
        private const int PosIdNum = 6;
        private const int PosIdText = 7;

        #endregion Fields

        #region Constructors

        internal Ptmm()
           : base()
        {
        }

        #endregion Constructors

        #region Properties

        public PtRange Range { get; internal set; }

        public PtSensor Sensor { get; internal set; }

        public uint R0 { get; internal set; }
        public double A { get; internal set; }
        public double B { get; internal set; }
        public double C { get; internal set; }
        public uint IdNum { get; internal set; }
        public string IdText { get; internal set; }

        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first values
            int i = start + 1;

            // Example: with the keyword at 4, tokens 5 to 12 are read, so the list needs at least
            // 13 entries.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            PtSensor sensor;

            // Sensor and Range are read as enum values through Token.TryParse. A failed parse sets
            // HasError and leaves the property as it was.
            if (token[i].TryParse(out sensor))
            {
                Sensor = sensor;
            }
            else
            {
                HasError = true;
            }

            PtRange range;

            if (token[i + 1].TryParse(out range))
            {
                Range = range;
            }
            else
            {
                HasError = true;
            }

            uint temp;

            if (token[i + 2].TryParse(out temp))
            {
                R0 = temp;
            }
            else
            {
                HasError = true;
            }

            double temp1;

            if (token[i + 3].TryParse(out temp1))
            {
                A = temp1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 4].TryParse(out temp1))
            {
                B = temp1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 5].TryParse(out temp1))
            {
                C = temp1;
            }
            else
            {
                HasError = true;
            }
            if (token[i + 6].TryParse(out temp))
            {
                IdNum = temp;
            }
            else
            {
                HasError = true;
            }

            // IdText is copied as it is and cannot cause an error.
            IdText = token[i + 7].Value;

            return start + 7;
        }

        #endregion Methods
    }
}
