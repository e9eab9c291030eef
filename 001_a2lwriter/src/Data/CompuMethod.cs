/*
 * Builds a conversion method from a node. Fixed header tokens give the name, long identifier,
 * conversion type, format and unit, and then one pass over all tokens picks up keyword sections.
 * ExtractCoeffs pulls COEFFS and COEFFS_LINEAR values off the same enumerator and hands them to
 * Coeffs or CoeffsLinear, and the reference keywords take the following token. A single FORMULA
 * child becomes a Formula with the caller's constants substituted. Blocks with errors are dropped
 * only when the parser is set to discard them.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data
{
    public class CompuMethod : AbstractElement
    {
        private Coeffs coeffs;
        private CoeffsLinear coeffsLinear;
        private string compuTab;
        private ConversionType conversionType;
        private string format;
        private Formula formula;
        private string longIdentifier;
        private string name;
        private string refUnit;
        private string unit;
        private string statusStringRef;

        internal CompuMethod()
        { }

        public Coeffs Coeffs
        {
            get { return this.coeffs; }
        }

        public CoeffsLinear CoeffsLinear
        {
            get { return this.coeffsLinear; }
        }

        public string CompuTab
        {
            get { return this.compuTab; }
        }

        public ConversionType ConversionType
        {
            get { return this.conversionType; }
        }

        public string Format
        {
            get { return this.format; }
            internal set { this.format = value; }
        }

        public Formula Formula
        {
            get { return this.formula; }
        }

        public string LongIdentifier
        {
            get { return this.longIdentifier; }
            internal set { this.longIdentifier = value; }
        }

        public string Name
        {
            get { return this.name; }
            internal set { this.name = value; }
        }

        public string RefUnit
        {
            get { return this.refUnit; }
        }

        public string Unit
        {
            get { return this.unit; }
            internal set { this.unit = value; }
        }

        public string StatusStringRef
        {
            get { return this.statusStringRef; }
            internal set { this.statusStringRef = value; }
        }

        internal virtual void Parse(A2LNode compuMethod, Dictionary<string, string> constants)
        {
            var token = compuMethod.Token;
            // Too few tokens leaves the header fields null and sets no error; the keyword scan
            // below still runs.
            if (token.Count >= (int) CompuMethodDefinition._CompuMethodPartsNeeded)
            {
                this.Name = token[(int) CompuMethodDefinition.Name].Value;
                this.LongIdentifier = token[(int) CompuMethodDefinition.LongIdentifier].Value;
                if (!token[(int) CompuMethodDefinition.ConversionType].TryParse(out this.conversionType))
                {
                    this.HasError = true;
                }

                this.Format = token[(int) CompuMethodDefinition.Format].Value;
                this.Unit = token[(int) CompuMethodDefinition.Unit].Value;
            }

            // The scan starts at the first token, so header tokens are tested against the keywords
            // too.
            var e = token.GetEnumerator();
            while (e.MoveNext())
            {
                if (e.Current.Value == "COEFFS")
                {
                    // Extract COEFFS Stuff
                    var c = CompuMethod.ExtractCoeffs((int) CoefficientsDefinition._CoefficientsCount, ref e);
                    // Null means the list ran out before the count was reached. The error is
                    // already reported and coeffs stays unset.
                    if (c != null)
                    {
                        var coef = new Coeffs();
                        coef.Parse(c);
                        // Is valid or else skipping of invalid entries is off.
                        if (!coef.HasError || !A2LParser.Instance.DiscardErrorousBlocks)
                        {
                            // With discarding off, a flawed Coeffs is kept, so callers must check
                            // its HasError.
                            this.coeffs = coef;
                        }
                    }
                }
                else if (e.Current.Value == "COEFFS_LINEAR")
                {
                    // Extract COEFFS_LINEAR Stuff
                    var c = CompuMethod.ExtractCoeffs((int) CoefficientsLinearDefinition._CoefficientsLinearCount,
                        ref e);
                    if (c != null)
                    {
                        var coef = new CoeffsLinear();
                        coef.Parse(c);
                        // Is valid or else skipping of invalid entries is off.
                        if (!coef.HasError || !A2LParser.Instance.DiscardErrorousBlocks)
                        {
                            this.coeffsLinear = coef;
                        }
                    }
                }
                else if (e.Current.Value == "COMPU_TAB_REF")
                {
                    // A keyword at the very end has no value and is ignored.
                    if (e.MoveNext())
                    {
                        this.compuTab = e.Current.Value;
                    }
                }
                else if (e.Current.Value == "REF_UNIT")
                {
                    if (e.MoveNext())
                    {
                        this.refUnit = e.Current.Value;
                    }
                }
                else if (e.Current.Value == "STATUS_STRING_REF")
                {
                    if (e.MoveNext())
                    {
                        this.statusStringRef = e.Current.Value;
                    }
                }
            }

            // Only a lone FORMULA child is parsed; any other child layout leaves Formula null.
            if (compuMethod.Elements.Count == 1 && compuMethod.Elements[0].Type == "FORMULA")
            {
                this.formula = new Formula(compuMethod.Elements[0], constants);
            }
        }

        /// <summary>
        /// Reads exactly number tokens after the keyword into a new array. Because
        /// List&lt;T&gt;.Enumerator is a struct, the ref parameter is what makes the caller's
        /// position advance. If the tokens run out, the error is reported at the last token read,
        /// or at the keyword if none was read, and null is returned. For example, number 2 with
        /// tokens COEFFS_LINEAR 2 0 yields [2, 0] and leaves Current on 0.
        /// </summary>
        private static Token[] ExtractCoeffs(int number, ref List<Token>.Enumerator e)
        {
            var retVal = new Token[number];
            var last = e.Current;
            for (uint i = 0; i < number; i++)
            {
                if (e.MoveNext())
                {
                    retVal[i] = e.Current;
                    last = e.Current;
                }
                else
                {
                    var ex = new A2LError(last.Line, last.File, A2l.ErrorCoeffs);
                    A2LParser.Instance.AddError(ex);
                    return null;
                }
            }

            return retVal;
        }
    }
}
