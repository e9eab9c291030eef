/*
 * Shared header parsing for conversion tables. Parse reads the name, long identifier, conversion
 * type, value count and an optional trailing default, and sizes the input-value array. Subclasses
 * call the base Parse first and then fill that array through SetInValue.
 */
using System;
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data
{
    public abstract class AbstractCompuTab : AbstractElement, ICompuTab
    {
        private ConversionType conversionType;
        private string defaultValue;
        private double[] inValue;
        private string longIdentifier;
        private string name;
        private int numberValues;

        internal AbstractCompuTab()
        { }

        public ConversionType ConversionType
        {
            get { return this.conversionType; }
        }

        public string DefaultValue
        {
            get { return this.defaultValue; }
        }

        public Collection<double> InValue
        {
            // Each call builds a new collection around the array. Before Parse, or when the value
            // count failed to parse, the array is null and an empty collection comes back.
            get { return this.inValue == null ? new Collection<double>() : new Collection<double>(this.inValue); }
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

        internal virtual void Parse(A2LNode compuTab)
        {
            var token = compuTab.Token;
            // With fewer tokens than the value-count position needs, every field keeps its default
            // and no error is flagged.
            if (token.Count >= (int) CompuTabDefinition.NumberValues + 1)
            {
                this.name = token[(int) CompuTabDefinition.Name].Value;
                this.longIdentifier = token[(int) CompuTabDefinition.LongIdentifier].Value;
                if (!token[(int) CompuTabDefinition.ConversionType].TryParse(out this.conversionType))
                {
                    this.HasError = true;
                }
                // A negative or unparsable count leaves inValue null, so subclasses see zero
                // values. For example, NUMBER_VALUES 3 in a 10-token list gives 3 slots, while a
                // count of 50 is cut to 10.
                if (token[(int) CompuTabDefinition.NumberValues].TryParse(out this.numberValues) &&
                    this.numberValues >= 0)
                {
                    // The values follow in the token list, so there cannot be more of them than tokens.
                    this.inValue = new double[Math.Min(this.numberValues, token.Count)];
                }
                else
                {
                    this.HasError = true;
                }

                // DEFAULT_VALUE is only recognised as the second-to-last token, with its text as
                // the last one.
                if (token[token.Count - 2].Value == "DEFAULT_VALUE")
                {
                    this.defaultValue = token[token.Count - 1].Value;
                }
            }
        }

        internal void SetInValue(double value, int idx)
        {
            // The index must be below the array length fixed in Parse.
            this.inValue[idx] = value;
        }
    }
}
