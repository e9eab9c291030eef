/*
 * Reads five consecutive tokens from a shared list, starting at an index the caller gives: entry
 * number, element address, address extension, element size and bit offset. Each is parsed as ulong
 * and narrowed to its property's type. An unreadable token leaves that property unchanged without
 * flagging the entry.
 */
using System.Globalization;
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public class XcpOdtEntry : AbstractElement
    {
        private const int MinTokenNumber = 5;
        private const int TokenPosNumber = 0;
        private const int TokenPosAddress = 1;
        private const int TokenPosAddressExtension = 2;
        private const int TokenPosSize = 3;
        private const int TokenPosOffset = 4;

        internal XcpOdtEntry()
        {
        }

        #region Properties

        public uint AddressExtension
        {
            get;
            set;
        }

        public uint BitOffset
        {
            get;
            set;
        }

        public ulong ElementAddress
        {
            get;
            set;
        }

        public uint ElementSize
        {
            get;
            set;
        }

        public uint Number
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// start points at the first value, not at the ODT_ENTRY tag; XcpOdt passes the tag's index
        /// plus one.
        /// </summary>
        internal void Parse(List<Token> token, int start)
        {
            // When too few tokens remain, an A2LError is recorded at the source line and file of
            // the token at start, and HasError is set so XcpOdt drops the entry.
            if (token.Count - start < MinTokenNumber)
            {
                HasError = true;
                Token errorToken = token[start + 0];
                string message = string.Format(CultureInfo.CurrentUICulture, A2l.ErrorRequiredToken, "ODT_ENTRY");
                A2LError error = new A2LError(errorToken.Line, errorToken.File, message);
                A2LParser.Instance.AddError(error);
            }
            else
            {
                if (token[TokenPosNumber + start].TryParse(out ulong numberValue))
                {
                    Number = (uint)numberValue;
                }

                if (token[TokenPosAddress + start].TryParse(out ulong address))
                {
                    ElementAddress = address;
                }

                if (token[TokenPosAddressExtension + start].TryParse(out ulong extensionValue))
                {
                    // Narrowing to byte keeps only the low 8 bits in an unchecked context, so 511
                    // is stored as 255 even though the property is uint.
                    AddressExtension = (byte)extensionValue;
                }

                if (token[TokenPosSize + start].TryParse(out ulong sizeValue))
                {
                    ElementSize = (uint)sizeValue;
                }

                if (token[TokenPosOffset + start].TryParse(out ulong offsetValue))
                {
                    BitOffset = (uint)offsetValue;
                }
            }
        }
    }
}
