/*
 * Reads shift amounts and a sign-extend flag from a token list in which each shift keyword is
 * followed by its value.
 */
namespace DE.Velmerix.Parser.A2L.Data
{
    public class BitOperation : AbstractElement
    {
        private uint left;
        private uint right;
        private bool sign;

        internal BitOperation()
        { }

        public uint LeftShift
        {
            get { return this.left; }
        }

        public uint RightShift
        {
            get { return this.right; }
        }

        public bool SignExtend
        {
            get { return this.sign; }
        }

        internal virtual void Parse(A2LNode node)
        {
            var t = node.Token.GetEnumerator();
            while (t.MoveNext())
            {
                if (t.Current.Value == "LEFT_SHIFT")
                {
                    // A keyword as the last token has no value, so the shift stays 0 without an
                    // error.
                    if (t.MoveNext())
                    {
                        // OR-ing keeps an error from an earlier value set.
                        this.HasError |= !t.Current.TryParse(out this.left);
                    }
                }
                else if (t.Current.Value == "RIGHT_SHIFT")
                {
                    if (t.MoveNext())
                    {
                        this.HasError |= !t.Current.TryParse(out this.right);
                    }
                }
                else if (t.Current.Value == "SIGN_EXTEND")
                {
                    // SIGN_EXTEND takes no value; its presence alone sets the flag.
                    this.sign = true;
                }
            }
        }
    }
}
