/*
 * A range-based verbal table read from one node. After the name, long identifier and value count,
 * the tokens come in triples of lower bound, upper bound and text, optionally followed by
 * DEFAULT_VALUE and its text. The conversion type is fixed rather than parsed. Each getter builds
 * a new collection around its array, or an empty one when that array is null.
 */
using System;
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data
{
    public class CompuVTabRange : AbstractElement, ICompuTab
    {
        private string defaultValue;
        private double[] inValue;
        private double[] inValUpper;
        private string longIdentifier;
        private string name;
        private int numberValues;
        private string[] outVal;

        internal CompuVTabRange()
        { }

        public ConversionType ConversionType
        {
            get { return ConversionType.TabVerbal; }
        }

        public string DefaultValue
        {
            get { return this.defaultValue; }
        }

        public Collection<double> InValue
        {
            get { return this.inValue == null ? new Collection<double>() : new Collection<double>(this.inValue); }
        }

        public Collection<double> InValUpper
        {
            get { return this.inValUpper == null ? new Collection<double>() : new Collection<double>(this.inValUpper); }
        }

        public string LongIdentifier
        {
            get { return this.longIdentifier; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public int NumberValues
        {
            get { return this.numberValues; }
        }

        public Collection<string> OutVal
        {
            get { return this.outVal == null ? new Collection<string>() : new Collection<string>(this.outVal); }
        }

        internal virtual void Parse(A2LNode compuTab)
        {
            var token = compuTab.Token;
            // Below the required token count, every field keeps its default and no error is set.
            if (token.Count >= (int) CompuVTabRangeDefinition._CompuVTabRangePartsNeeded)
            {
                this.name = token[(int) CompuVTabRangeDefinition.Name].Value;
                this.longIdentifier = token[(int) CompuVTabRangeDefinition.LongIdentifier].Value;

                if (token[(int) CompuVTabRangeDefinition.NumberValues].TryParse(out this.numberValues) &&
                    this.numberValues >= 0)
                {
                    // The values follow in the token list, so there cannot be more of them than tokens.
                    var count = Math.Min(this.numberValues, token.Count);
                    // All three arrays share one length, so index i describes one range in each. A
                    // count larger than the token list is cut to the list length.
                    this.inValue = new double[count];
                    this.inValUpper = new double[count];
                    this.outVal = new string[count];
                    // Triple i starts at start + 3i: i = 0 reads start, start+1 and start+2, and i
                    // = 1 reads start+3 onward. The loop ends at the declared count or when the
                    // token list runs short, leaving later slots at their defaults.
                    for (var i = 0; i < this.numberValues && 3*i + 5 < token.Count; i++)
                    {
                        if (!token[3*i + (int) CompuVTabRangeDefinition.TabNumberOfValueCount].TryParse(
                            out this.inValue[i]))
                        {
                            this.HasError = true;
                        }
                        if (!token[3*i + (int) CompuVTabRangeDefinition.TabNumberOfValueCount + 1].TryParse(
                            out this.inValUpper[i]))
                        {
                            this.HasError = true;
                        }
                        this.outVal[i] = token[3*i + (int) CompuVTabRangeDefinition.TabNumberOfValueCount + 2].Value;
                    }
                }
                else
                {
                    // A missing or negative count leaves all arrays null.
                    this.HasError = true;
                }

                // As in the other tables, the default is only recognised in the last two tokens.
                if (token[token.Count - 2].Value == "DEFAULT_VALUE")
                {
                    this.defaultValue = token[token.Count - 1].Value;
                }
            }
        }
    }
}
