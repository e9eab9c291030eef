/*
 * Reads an ON or OFF switch and an unsigned 64-bit id from the two tokens after the element's
 * keyword, and returns the index of the id token.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class ZeroCompensation : AbstractElement
    {
        #region Fields

        private const string NameOff = "OFF";
        private const string NameOn = "ON";

        private const int MinTokenNumber = 2;

        #endregion Fields

        #region Constructors

        internal ZeroCompensation()
           : base()
        {
        }

        #endregion Constructors

        #region Properties

        public bool Active { get; internal set; }

        public ulong Id { get; internal set; }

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

            // Only the exact texts ON and OFF are accepted. Anything else sets HasError and keeps
            // Active as it was, and the id is still read.
            if (token[i].Value == NameOn)
            {
                Active = true;
            }
            else if (token[i].Value == NameOff)
            {
                Active = false;
            }
            else
            {
                HasError = true;
            }

            i++;

            ulong temp;

            if (token[i].TryParse(out temp))
            {
                Id = temp;
            }
            else
            {
                HasError = true;
            }

            // Example: with the keyword at 3, tokens ON and 42 at positions 4 and 5 give Active
            // true, Id 42 and a return of 5.
            return i;
        }

        #endregion Methods
    }
}
