namespace DE.Velmerix.Parser.A2L.Data
{
    /// <summary>
    /// Describes the module's common features.
    /// </summary>
    public class ModCommon : AbstractElement
    {
        private ByteOrder byteOrder;
        private string comment;

        #region Constructor
        /// <summary>
        /// Initializes an object of the ModCommon class.
        /// </summary>
        internal ModCommon()
        {
            // LsbFirst is the byte order used when MOD_COMMON gives no BYTE_ORDER.
            byteOrder = ByteOrder.LsbFirst;
            comment = string.Empty;
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Gets the byte order.
        /// </summary>
        public ByteOrder ByteOrder 
        { 
            get {
                return byteOrder;
            }
        }


        /// <summary>
        /// Gets the comment.
        /// </summary>
        public string Comment 
        {
            get {
                return comment;
            }
        }
        #endregion //Properties

        /// <summary>
        /// Parses the given node.
        /// </summary>
        /// <param name="node">The element to parse.</param>
        internal virtual void Parse(A2LNode node)
        {
            var enu = node.Token.GetEnumerator();
            // The first token is always taken as the comment, even if it is a keyword.
            if(enu.MoveNext())
            {
                comment = enu.Current.Value;
            }
            while(enu.MoveNext())
            {
                // Only BYTE_ORDER is recognised; other tokens are skipped. A later BYTE_ORDER
                // overrides an earlier one, and a BYTE_ORDER with no following token is ignored
                // without an error.
                if(enu.Current.Value == A2L.ByteOrder)
                {
                    if(enu.MoveNext())
                    {
                        if(!enu.Current.TryParse(out byteOrder))
                        {
                            HasError = true;
                        }
                    }
                }
            }
        }
    } // end of class ModCommon
} // end of namespace DE.Velmerix.Parser.A2L.Data
