/*
 * Reads a compensation mode keyword and a signed offset from the two tokens after the element's
 * keyword, and returns the index of the offset token.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class CompensationMode : AbstractElement
    {
        #region Fields

        private const int MinTokenNumber = 2;

        private const string NamePowerUp = "POWERUP";
        private const string NameManual = "MANUAL";

        #endregion Fields

        #region Constructors

        internal CompensationMode()
           : base()
        {
        }

        #endregion Constructors

        #region Properties

        public uint Mode { get; internal set; }

        /// <summary>
        /// Stays null until an offset token parses, so null means no usable offset was read.
        /// </summary>
        public long? Offset { get; internal set; }

        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first values
            int i = start + 1;

            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            // POWERUP maps to Mode 1 and MANUAL to 0. Any other text sets HasError and leaves Mode
            // unchanged, and the offset is still read.
            if (token[i].Value == NamePowerUp)
            {
                Mode = 1;
            }
            else if (token[i].Value == NameManual)
            {
                Mode = 0;
            }
            else
            {
                HasError = true;
            }

            i++;

            long temp;

            if (token[i].TryParse(out temp))
            {
                Offset = temp;
            }
            else
            {
                HasError = true;
            }

            return i;
        }

        #endregion Methods
    }
}
