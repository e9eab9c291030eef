/*
 * Reads three unsigned values that follow a tag token in a caller's token list: base id, step and
 * increment, in that order.
 */
using log4net;
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class CanDevParams : AbstractElement
    {
        internal const string A2lName = "CANDEVPARAM";
        private const int MinTokenNumber = 3;

        internal CanDevParams()
        {
        }

        #region Properties

        public ulong BaseId
        {
            get; internal set;
        }

        public ulong IdStep
        {
            get; internal set;
        }

        public ulong IdIncrement
        {
            get; internal set;
        }

        #endregion

        /// <summary>
        /// start is the tag's index, so the values sit at start+1 to start+3. The returned index is
        /// the last value read, so a caller loop whose i++ follows lands on the next tag. For
        /// example, start 5 reads tokens 6, 7 and 8 and returns 8.
        /// </summary>
        internal int Parse(List<Token> token, int start)
        {
            int i = start + 1;
            // With fewer than three tokens after the tag, nothing is read and start is returned,
            // so the caller steps past the tag only.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            if (token[i++].TryParse(out ulong value))
            {
                BaseId = value;
            }
            else
            {
                HasError = true;
            }

            if (token[i++].TryParse(out value))
            {
                IdStep = value;
            }
            else
            {
                HasError = true;
            }

            if (token[i].TryParse(out value))
            {
                IdIncrement = value;
            }
            else
            {
                HasError = true;
            }

            return i;
        }
    }
}
