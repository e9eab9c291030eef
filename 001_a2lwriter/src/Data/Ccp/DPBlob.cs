/*
 * Holds an address extension, a base address and a length, read by position from a blob node.
 * Parse fills them and reports success as the inverse of HasError.
 */
namespace DE.Velmerix.Parser.A2L.Data.Ccp
{
    public class DPBlob : AbstractElement
    {
        #region Constructors
        public DPBlob()
        {
        }
        #endregion Constructors

        #region Properties
        public byte AddressExtension
        {
            get; set;
        }

        public uint BaseAddress
        {
            get; set;
        }

        public uint Length
        {
            get; set;
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// With fewer than three tokens nothing is read, and the result depends only on what
        /// HasError already holds. Tokens after the third are ignored. For tokens 3, 53506 and 848
        /// the extension is 3, the base address 53506 and the length 848.
        /// </summary>
        internal bool Parse(A2LNode node)
        {
            // TP_BLOB 3, 53506, 848
            if (node.Token.Count >= 3)
            {
                byte addressExtension;

                if (!node.Token[0].TryParse(out addressExtension))
                {
                    this.HasError = true;
                }
                else
                {
                    this.AddressExtension = addressExtension;
                }

                uint baseAdd;

                if (!node.Token[1].TryParse(out baseAdd))
                {
                    this.HasError = true;
                }
                else
                {
                    this.BaseAddress = baseAdd;
                }

                if (!node.Token[2].TryParse(out baseAdd))
                {
                    this.HasError = true;
                }
                else
                {
                    this.Length = baseAdd;
                }
            }

            return !this.HasError;
        }
        #endregion Methods
    }
}
