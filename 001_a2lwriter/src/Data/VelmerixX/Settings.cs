/*
 * Reads a SETTINGS node by scanning all of its tokens for MASTER_ID and parsing the token after it
 * as MasterId.
 */
using System.Linq;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class Settings : AbstractElement
    {
        internal const string A2lName = "SETTINGS";

        private const int MinTokenNumber = 0;

        private const string NameMasterId = "MASTER_ID";

        internal Settings()
        {
        }

        public uint? MasterId { get; internal set; }

        internal void Parse(A2LNode node)
        {
            if (node.Token.Count < MinTokenNumber)
            {
                HasError = true;
                return;
            }

            // Scanning starts at index 0 because there are no fixed tokens. A repeated MASTER_ID
            // keeps the last parsable value, and an unparsable value leaves MasterId as it was.
            for (int i = 0; i < node.Token.Count; i++)
            {
                if (node.Token[i].Value == NameMasterId)
                {
                    i++;
                    if (node.Token[i].TryParse(out uint val))
                        MasterId = val;
                }
                
            }
        }
    }
}
