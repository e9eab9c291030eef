/*
 * Reads two byte settings after the SYNC_EVT_CFG keyword: the time stamp format first, then the
 * send-sync byte. A failed parse sets HasError, and the other value is still read.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class SyncEventConfig : AbstractElement
    {
        internal const string TokenA2LName = "SYNC_EVT_CFG";

        private const int MinTokenNumber = 2;

        private const int PosTimeStampFormat = 0;
        private const int PosSendSyncByte = 1;

        internal SyncEventConfig()
        {
        }

        #region Properties

        // 1
        public byte SendSyncByte { get; internal set; }

        // 0
        public byte TimeStampFormat { get; internal set; }

        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first values
            int i = start + 1;

            // Example: with the keyword at 0, the list needs at least three entries, and tokens 1
            // and 2 become TimeStampFormat and SendSyncByte. A shorter list returns start with
            // nothing set.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            byte pos;

            if (token[i].TryParse(out pos))
            {
                TimeStampFormat = pos;
            }
            else
            {
                HasError = true;
            }
            if (token[i + 1].TryParse(out pos))
            {
                SendSyncByte = pos;
            }
            else
            {
                HasError = true;
            }

            return start + 1;
        }

        #endregion Methods
    }
}
