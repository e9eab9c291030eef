/*
 * A numeric conversion table. The base Parse reads the header and sizes the input array, and then
 * this Parse fills input and output values from the tokens that follow.
 */
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data
{
    public class CompuTab : AbstractCompuTab
    {
        private double[] outValue;

        internal CompuTab()
        { }

        public Collection<double> OutValue
        {
            get { return this.outValue == null ? new Collection<double>() : new Collection<double>(this.outValue); }
        }

        internal override void Parse(A2LNode compuTab)
        {
            base.Parse(compuTab);
            // The output array matches the input array in length, which is empty when the base
            // parse found no usable value count.
            this.outValue = new double[this.InValue.Count];
            // The token list may be shorter than expected, so we have to check the count of elements.
            var max = 2 * this.outValue.Length + (int) CompuTabDefinition.TabNumberOfValueCount;
            int outIdx;
            double value;
            // Token i goes to pair (i - start) / 2, so start and start+1 share pair 0. Whether a
            // token counts as input or output depends on whether i itself is even or odd. The loop
            // stops early if tokens run out.
            for (var i = (int) CompuTabDefinition.TabNumberOfValueCount;
                i < max && i < compuTab.Token.Count;
                i++)
            {
                outIdx = (i - (int) CompuTabDefinition.TabNumberOfValueCount) / 2;
                if (i % 2 == 0)
                {
                    // InVals
                    if (!compuTab.Token[i].TryParse(out value))
                    {
                        this.HasError = true;
                    }
                    this.SetInValue(value, outIdx);
                }
                else
                {
                    // OutVal
                    if (!compuTab.Token[i].TryParse(out this.outValue[outIdx]))
                    {
                        this.HasError = true;
                    }
                }
            }
        }
    }
}
