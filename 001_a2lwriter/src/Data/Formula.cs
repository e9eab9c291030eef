/*
 * Builds a formula string and its inverse from a node's tokens, replacing named constants first.
 * Tokens after FORMULA_INV go to the inverse and the rest to the forward formula, joined by single
 * spaces.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DE.Velmerix.Parser.A2L.Data
{
    public class Formula
    {
        private string formula;
        private string inverted;

        internal Formula(A2LNode formula, Dictionary<string, string> constants)
        {
            this.Init();
            var inverting = false;
            foreach (var token in formula.Token)
            {
                var value = token.Value;
                if (constants != null)
                {
                    foreach (var constant in constants.Keys)
                    {
                        // Contains is a cheap pre-check. The regex then replaces only whole-word
                        // matches, so constant K changes K*X but not KX.
                        if (value.Contains(constant))
                        {
                            var replacement = constants[constant];
                            // The match evaluator returns the value literally, so a $ in it is not
                            // read as a substitution pattern.
                            value = Regex.Replace(value, @"(?<!\w)" + Regex.Escape(constant) + @"(?!\w)", m => replacement);
                        }
                    }
                }

                if (value == "FORMULA_INV")
                {
                    inverting = true;
                }
                else if (inverting)
                {
                    this.inverted += value + " ";
                }
                else
                {
                    this.formula += value + " ";
                }
            }
            // Trimming drops the trailing space left by the last appended token.
            this.inverted = this.inverted.Trim();
            this.formula = this.formula.Trim();
        }

        public string FormulaString
        {
            get { return this.formula; }
        }

        public string Inverted
        {
            get { return this.inverted; }
        }

        private void Init()
        {
            this.formula = string.Empty;
            this.inverted = string.Empty;
        }
    }
}
