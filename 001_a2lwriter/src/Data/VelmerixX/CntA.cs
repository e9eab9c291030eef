/*
 * Reads a CNTA keyword group: the eight tokens after the keyword become the counter module's
 * fields, in fixed order. Channel.Parse creates the object, calls Parse with the keyword's index
 * and keeps the result only when HasError stays false.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class CntA : AbstractElement
    {
        /// <summary>
        /// Number of value tokens required after the CNTA keyword.
        /// </summary>
        private const int MinTokenNumber = 8;

        /// <summary>
        /// These offsets count from the first value token, i = start + 1.
        /// </summary>
        private const int TokenPosFunction = 0;
        private const int TokenPosBParam1 = 1;
        private const int TokenPosWParam1 = 2;
        private const int TokenPosWParam2 = 3;
        private const int TokenPosSensor = 4;
        private const int TokenPosThresholdUp = 5;
        private const int TokenPosThresholdDown = 6;
        private const int TokenPosFilter = 7;

        internal CntA()
        {
        }

        public uint Function { get; internal set; }

        public uint BParam1 { get; internal set; }

        public uint WParam1 { get; internal set; }

        public uint WParam2 { get; internal set; }

        public uint Sensor { get; internal set; }

        public int ThresholdUp { get; internal set; }

        public int ThresholdDown { get; internal set; }

        public uint Filter { get; internal set; }

        internal int Parse(System.Collections.Generic.List<Token> token, int start)
        {
            // i points at the first value token. For a keyword at index 10, values are read from
            // index 11 to 18.
            var i = start + 1;
            // With fewer than eight tokens after the keyword, nothing is read and start is
            // returned unchanged.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            if (token[i].TryParse(out uint val))
                Function = val;
            else
                HasError = true;
            if (token[i + TokenPosBParam1].TryParse(out val))
                BParam1 = val;
            else
                HasError = true;
            if (token[i + TokenPosWParam1].TryParse(out val))
                WParam1 = val;
            else
                HasError = true;
            if (token[i + TokenPosWParam2].TryParse(out val))
                WParam2 = val;
            else
                HasError = true;
            if (token[i + TokenPosSensor].TryParse(out val))
                Sensor = val;
            else
                HasError = true;
            // Both thresholds are parsed as signed int; every other field is unsigned.
            if (token[i + TokenPosThresholdUp].TryParse(out int val2))
                ThresholdUp = val2;
            else
                HasError = true;
            if (token[i + TokenPosThresholdDown].TryParse(out val2))
                ThresholdDown = val2;
            else
                HasError = true;
            if (token[i + TokenPosFilter].TryParse(out val))
                Filter = val;
            else
                HasError = true;
            // Returns start + 7, for example 17 for a keyword at index 10.
            return start + MinTokenNumber - 1;
        }
    }
}
