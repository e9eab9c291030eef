/*
 * Reads a CAN DAQ list id from its tokens: the list number first, then optional VARIABLE and FIXED
 * settings that may come in any order.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// See ASAP2 spec. 1.5.1., page 169
    /// </summary>
    public class DaqListCanId : DaqListId
    {
        #region constructor
        internal DaqListCanId() { }
        #endregion

        #region public methods
        internal void Parse(A2LNode node)
        {
            // Only the list number is needed; with no tokens the element is marked bad and nothing
            // is read.
            if(!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }
            IList<Token> tkns = node.Token;
            
            // If the number cannot be read, Number keeps its default of 0.
            if (tkns[TokenPosDaqList].TryParse(out uint val))
            {
                Number = val;
            }
            
            // Tokens other than VARIABLE and FIXED are skipped without an error.
            for (int i = MinTokenNumber; i < tkns.Count; i++)
            {
                if (tkns[i].Value == "VARIABLE")
                {
                    Variable = true;
                }
                else if (tkns[i].Value == "FIXED")
                {
                    // FIXED takes the next token as the fixed id. When FIXED is the last token,
                    // the bounds check stops the read and Fixed stays null.
                    i++;
                    if (i < tkns.Count && tkns[i].TryParse(out val))
                    {
                        Fixed = val;
                    }
                }
            }
        }
        #endregion

        private const int MinTokenNumber = 1;
        private const int TokenPosDaqList = 0;

        #region public properties
        public uint? Fixed { get; set; }
        public bool? Variable { get; set; }
        #endregion
    }
}
