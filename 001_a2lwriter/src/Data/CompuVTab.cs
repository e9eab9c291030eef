/*
 * A verbal conversion table. After the base header parse, tokens alternate between numeric inputs
 * and text outputs, which are stored as pairs.
 */
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data
{
    public class CompuVTab : AbstractCompuTab
    {
        private string[] outVal;

        internal CompuVTab()
        { }

        public Collection<string> OutVal
        {
            get { return this.outVal == null ? new Collection<string>() : new Collection<string>(this.outVal); }
        }

        internal override void Parse(A2LNode compuTab)
        {
            base.Parse(compuTab);
            // Sized from the base input array, so a failed value count gives no pairs.
            this.outVal = new string[this.InValue.Count];
            // The token list may be shorter than expected, so we have to check the count of elements.
            var max = 2 * this.outVal.Length + (int) CompuVTabDefinition.TabNumberOfValueCount;
            int outIdx;
            for (var i = (int) CompuVTabDefinition.TabNumberOfValueCount;
                i < max && i < compuTab.Token.Count;
                i++)
            {
                // The pair index is (i - start) / 2, so each input and its text land at the same
                // position in both arrays.
                outIdx = (i - (int) CompuVTabDefinition.TabNumberOfValueCount) / 2;
                // Even indices are parsed as numbers and may flag an error; odd ones are kept as
                // raw text, which never does.
                if (i % 2 == 0)
                {
                    // InVals
                    double value;
                    if (!compuTab.Token[i].TryParse(out value))
                    {
                        this.HasError = true;
                    }
                    this.SetInValue(value, outIdx);
                }
                else
                {
                    // OutVal
                    this.outVal[outIdx] = compuTab.Token[i].Value;
                }
            }
        }
    }
}
