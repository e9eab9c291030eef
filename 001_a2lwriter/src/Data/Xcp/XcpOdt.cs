/*
 * Parses an ODT node. Token 0 is the ODT number, and the remaining tokens are scanned for
 * ODT_ENTRY tags, each followed by five values that are handed to XcpOdtEntry. Entries that report
 * an error are left out of OdtEntry, which gets a fresh list on each parse that passes the token
 * check.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public class XcpOdt : AbstractElement
    {
        private const int MinTokenNumber = 1;
        private const int OdtEntries = 5;
        private const int TokenPosNumber = 0;

        internal XcpOdt()
        {
        }

        #region Properties

        public uint Number
        {
            get;
            set;
        }

        public IList<XcpOdtEntry> OdtEntry
        {
            get; private set;
        }


        internal void Parse(A2LNode node)
        {
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }

            if (node.Token[TokenPosNumber].TryParse(out uint numberValue))
            {
                Number = numberValue;
            }

            OdtEntry = new List<XcpOdtEntry>();
            // Tokens that are not an ODT_ENTRY tag with enough room after it are skipped silently.
            for (int i = 1; i < node.Token.Count; i++)
            {
                if (node.Token[i].Value == "ODT_ENTRY" && node.Token.Count - i >= OdtEntries)
                {
                    var odt = new XcpOdtEntry();
                    odt.Parse(node.Token, i + 1);
                    // Jumps over the five values so the loop's i++ lands on the next tag. A tag at
                    // 1 has values at 2 to 6, so i becomes 6 and then 7.
                    i += OdtEntries;
                    if (!odt.HasError)
                    {
                        OdtEntry.Add(odt);
                    }
                }
            }
        }

        #endregion
    }
}
