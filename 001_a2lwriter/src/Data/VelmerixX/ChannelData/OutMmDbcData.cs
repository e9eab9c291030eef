/*
 * Reads the settings of an output tied to a DBC signal from sixteen tokens, by position, after its
 * keyword. Names, units and the DBC database, message and signal names are copied as raw text,
 * while the numeric fields are parsed one by one. A field that fails to parse sets HasError and
 * keeps its previous value, but parsing goes on so the remaining fields are still filled. The
 * return value is the index of the last token read, so a caller can continue its scan after this
 * block.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class OutMmDbcData : AbstractElement
    {
        internal const string TokenA2LOutMmDbcData = "OUTMMDBCDATA";

        // Number of values in OUTPARAMS2, /IDENT/16 is minimum.
        private const int MinTokenNumber = 16;

        private const int PosName = 0;
        private const int PosSignalValue1 = 1;
        private const int PosSignalValue2 = 2;
        private const int PosSignalFactor = 3;
        private const int PosSignalOffset = 4;
        private const int PosSignalUnit = 5;
        private const int PosDbcDbName = 6;
        private const int PosDbcMessageName = 7;
        private const int PosDbcSignalName = 8;
        private const int PosOutFrequency = 9;
        private const int PosOutValue1 = 10;
        private const int PosOutValue2 = 11;
        private const int PosOutDefault = 12;
        private const int PosLimitMin = 13;
        private const int PosLimitMax = 14;
        private const int PosOutUnit = 15;

        internal OutMmDbcData()
        {
        }

        #region Properties

        // 0, name of output (Default name in generated virtual device ADQ1010 is ‘Duty cycle’).
        public string Name { get; internal set; }

        // 1, In physical value domain
        public double SignalValue1 { get; internal set; }

        // 2, In physical value domain
        public double SignalValue2 { get; internal set; }

        // 3, In physical value domain
        public double SignalFactor { get; internal set; }

        // 4, In physical value domain
        public double SignalOffset { get; internal set; }

        // 5
        public string SignalUnit { get; internal set; }

        // 6
        public string DbcDbName { get; internal set; }

        // 7
        public string DbcMessageName { get; internal set; }

        // 8
        public string DbcSignalName { get; internal set; }

        // 15
        public string OutUnit { get; internal set; }

        // 10, In sFunction.cpp, values for the output in physical signal domain.
        public double OutValue1 { get; internal set; }

        // 11, In sFunction.cpp, values for the output in physical signal domain.
        public double OutValue2 { get; internal set; }

        // 12 outDefault, In sFunction.cpp, values for the output in physical signal domain.
        public double OutDefault { get; internal set; }
        public double LimitMax { get; internal set; }
        public double LimitMin { get; internal set; }

        // 9, default for ADQ12xx.sFunction.cpp #define OUTPUT_FREQUENCY 400. For ADQ1410 set to 1000!
        public uint OutFrequency { get; internal set; }

        #endregion Properties

        /// <summary>
        /// The token at start is the keyword itself and is not read. Example with start 10: the
        /// name is token 11, OutFrequency token 20, LimitMin token 24, LimitMax token 25 and the
        /// out unit token 26, and 26 is returned.
        /// </summary>
        internal int Parse(List<Token> token, int start)
        {
            // Get to the first aka name. see constant MinTokenNumber
            int i = start + 1;

            // Sixteen tokens must follow the keyword because the highest offset read is i + 15.
            // With fewer, start is returned and no property is touched.
            if ((token.Count - i) < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            Name = token[i].Value;

            double temp;

            // Positions one to nine are written as literal offsets that equal the Pos constants of
            // the same number; the later reads use the constants directly.
            if (token[i + 1].TryParse(out temp))
            {
                SignalValue1 = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 2].TryParse(out temp))
            {
                SignalValue2 = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 3].TryParse(out temp))
            {
                SignalFactor = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 4].TryParse(out temp))
            {
                SignalOffset = temp;
            }
            else
            {
                HasError = true;
            }

            // These four tokens are taken as they are, so they cannot fail and never set HasError.
            SignalUnit = token[i + 5].Value;
            DbcDbName = token[i + 6].Value;
            DbcMessageName = token[i + 7].Value;
            DbcSignalName = token[i + 8].Value;

            uint temp1;

            // OutFrequency is the only integer among the numeric fields; all the others are read
            // as double.
            if (token[i + 9].TryParse(out temp1))
            {
                OutFrequency = (uint)temp1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosOutValue1].TryParse(out temp))
            {
                OutValue1 = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosOutValue2].TryParse(out temp))
            {
                OutValue2 = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosOutDefault].TryParse(out temp))
            {
                OutDefault = temp;
            }
            else
            {
                HasError = true;
            }

            // LimitMin sits at position 13, before LimitMax at 14, even though the properties
            // declare LimitMax first; the order in the token list is what counts.
            if (token[i + PosLimitMin].TryParse(out temp))
            {
                LimitMin = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosLimitMax].TryParse(out temp))
            {
                LimitMax = temp;
            }
            else
            {
                HasError = true;
            }

            OutUnit = token[i + PosOutUnit].Value;

            // i + 15 equals start + 16, the position of OutUnit.
            return i + PosOutUnit;
        }
    }
}
