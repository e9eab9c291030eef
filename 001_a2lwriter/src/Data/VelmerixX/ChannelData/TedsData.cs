/*
 * Reads the header of a TEDS chip dump and the pages that follow it. The header is five tokens
 * starting directly at the given index, with no keyword to skip: chip id, chip size, serial
 * number, verification and time stamp. Each TEDSpage keyword found in a limited window after the
 * header is parsed into a TedsPage, and only error-free pages are added to Pages.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class TedsData : AbstractElement
    {
        #region Fields

        internal const string TokenA2LName = "TEDSdata";

        private const int MinTokenNumber = 5;

        private const int PosChipId = 0;
        private const int PosChipSize = 1;
        private const int PosChipSerNo = 2;
        private const int PosVerification = 3;
        private const int PosTimeStamp = 4;

        #endregion Fields

        #region Constructors

        internal TedsData()
           : base()
        {
            // Pages is created here so the parse loop can add to it; it stays empty when no page
            // parses.
            Pages = new List<TedsPage>();
        }

        #endregion Constructors


        #region Properties

        public IList<TedsPage> Pages { get; internal set; }
        public TedsVerification Verification { get; internal set; }

        public ushort ChipSize { get; internal set; }

        public byte ChipId { get; internal set; }

        public string ChipSerNo { get; internal set; }

        public string TimeStamp { get; internal set; }
        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            if (token.Count < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            uint size;

            byte tempB;

            if (token[start].TryParse(out tempB))
            {
                ChipId = tempB;
            }
            else
            {
                HasError = true;
            }

            if (token[start + 1].TryParse(out size))
            {
                ChipSize = (ushort) size;
            }
            else
            {
                HasError = true;
            }
            
            // The serial number and time stamp are copied as they are and cannot fail.
            ChipSerNo = token[start + 2].Value;

            TedsVerification pos;

            if (token[start + 3].TryParse(out pos))
            {
                Verification = pos;
            }
            else
            {
                HasError = true;
            }

            TimeStamp = token[start + 4].Value;

            // The scan looks at most DefaultPageSize tokens past the header and stops at the end
            // of the list. A parsed page sets ii to its last token, so the loop's increment
            // resumes after the page data.
            for (int ii = start + 5; ii < start + 5 + TedsPage.DefaultPageSize && ii < token.Count; ii++)
            {
                if (token[ii].Value == TedsPage.TokenA2LName)
                {
                    TedsPage page = new TedsPage();
                    ii = page.Parse(token, ii);

                    if (page.HasError == false)
                    {
                        Pages.Add(page);
                    }
                }
            }

            return start + 3;
        }

        internal void Parse(A2LNode node)
        {
            // Sets HasError and stops before reading any token when node.CheckTokens rejects the
            // node for the minimum count.
            if (!node.CheckTokens(MinTokenNumber))
            {
                this.HasError = true;

                return;
            }

            List<Token> tokens = node.Token;

            Parse(tokens, 0);
        }

        #endregion Methods
    }
}
