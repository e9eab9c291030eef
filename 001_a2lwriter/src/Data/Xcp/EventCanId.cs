/*
 * Reads a CAN event id from exactly three leading tokens: the number, the FIXED keyword and the
 * fixed id.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public class EventCanId : EventId
    {
        /// <summary>
        /// The three positions are fixed, so a block with fewer tokens is rejected outright.
        /// </summary>
        private const int MinTokenNumber = 3;
        private const int TokenPosDaqList = 0;
        private const int TokenPosFixedKW = 1;
        private const int TokenPosFixedId = 2;

        #region constructor
        internal EventCanId()
        {
        }
        #endregion

        #region public methods
        internal void Parse(A2LNode node)
        {
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }
            IList<Token> tkns = node.Token;

            // An unreadable number leaves Number at 0.
            if (tkns[TokenPosDaqList].TryParse(out uint val))
            {
                Number = val;
            }

            // Fixed and Variable are set only when the second token is FIXED and the third parses.
            // Otherwise both stay null, and tokens after the third are ignored.
            if ((tkns[TokenPosFixedKW].Value == "FIXED") &&  tkns[TokenPosFixedId].TryParse(out val))
            {
                Fixed = val;
                Variable = false;
            }
        }
        #endregion

        #region public properties
        public uint? Fixed { get; set; }
        public bool? Variable { get; set; }
        #endregion
    }
}
