/*
 * Reads one TEDS page: a page number, a size and a fixed block of DefaultPageSize data bytes, all
 * following the TEDSpage keyword. The Size token is stored but does not change how many bytes are
 * read.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class TedsPage : AbstractElement
        {
        #region Fields

        internal const string TokenA2LName = "TEDSpage";

        private const int MinTokenNumber = 3;

        private const int PosNumber = 0;
        private const int PosSize = 1;
        private const int PosData = 2;

        internal const int DefaultPageSize = 32;

        #endregion Fields

        #region Properties

        public ushort Number { get; internal set; }
        public ushort Size { get; internal set; }
        public byte[] Data { get; internal set; }

        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first values
            int i = start + 1;

            // The list must hold the number, the size and all 32 data bytes after the keyword, 34
            // tokens in all; with the keyword at 0 it needs 35 entries.
            if (token.Count - i < PosData + DefaultPageSize)
            {
                HasError = true;
                return start;
            }

            uint pos;

            if (token[i].TryParse(out pos))
            {
                Number = (ushort) pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 1].TryParse(out pos))
            {
                Size = (ushort) pos;
            }
            else
            {
                HasError = true;
            }

            Data = new byte[DefaultPageSize];

            // The index ii - i - 2 maps the first data token to slot 0. A byte that fails to parse
            // sets HasError and leaves its slot at 0.
            for (int ii = i + 2; ii < i + 2 + DefaultPageSize; ii++)
            {
                byte value;

                if (!token[ii].TryParse(out value))
                {
                    HasError = true;
                }
                else
                {
                    Data[ii - i - 2] = value;
                }
            }

            // The last data token is at start + 34, the value returned, so a caller's loop
            // increment moves past the whole page.
            return start + 2 + DefaultPageSize;
        }

        #endregion Methods
    }
}
