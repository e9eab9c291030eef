/*
 * Reads a CAN parameter block into a frequency and two bit-timing bytes, taken in that order. All
 * three fields start at zero.
 */
namespace DE.Velmerix.Parser.A2L.Data.Ccp
{
    public class CanParam : AbstractElement
    {
        private byte btr0 = new byte();

        private byte btr1 = new byte();

        private uint frequency = new uint();

        internal CanParam()
        {
        }

        public byte Btr0
        {
            get { return btr0; }
        }

        public byte Btr1
        {
            get { return btr1; }
        }

        public uint Frequency
        {
            get { return frequency; }
        }

        internal virtual void Parse(A2LNode canParam)
        {
            // Parsing only happens with exactly three tokens, so any other count leaves all three
            // at zero without setting HasError. A token that fails to parse sets HasError, and the
            // others are still read.
            if (canParam.Token.Count == 3)
            {
                if (!canParam.Token[0].TryParse(out frequency))
                {
                    HasError = true;
                }

                if (!canParam.Token[1].TryParse(out btr0))
                {
                    HasError = true;
                }

                if (!canParam.Token[2].TryParse(out btr1))
                {
                    HasError = true;
                }
            }
        }
    }
}
