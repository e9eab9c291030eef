/*
 * Reads three unsigned values after the TEDScontrol keyword: Valid and Connected, each narrowed
 * from uint to ushort, and a full 32-bit Hash. A value that fails to parse sets HasError, and the
 * remaining ones are still read.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class TedsControl : AbstractElement
    {
        #region Fields

        internal const string TokenA2LName = "TEDScontrol";

        private const int MinTokenNumber = 3;

        private const int PosValid = 0;
        private const int PosConnected = 1;
        private const int PosHash = 2;

        #endregion Fields

        #region Constructors

        internal TedsControl()
           : base()
        {
        }

        #endregion Constructors

        #region Properties

        public ushort Valid
        {
            get; internal set;
        }

        public ushort Connected
        {
            get; internal set;
        }

        public uint Hash
        {
            get; internal set;
        }
        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first values
            int i = start + 1;

            // Example: with the keyword at 2, tokens 3, 4 and 5 are read, which needs a list of at
            // least six entries. A shorter list returns start with nothing set.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            uint pos;

            if (token[i].TryParse(out pos))
            {
                // Narrowing keeps the value unchanged only up to 65535.
                Valid = (ushort) pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 1].TryParse(out pos))
            {
                Connected = (ushort) pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 2].TryParse(out pos))
            {
                Hash = pos;
            }
            else
            {
                HasError = true;
            }

            return start + 2;
        }

        #endregion Methods
    }
}
