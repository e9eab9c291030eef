using System.Collections.Generic;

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
                if (constants != null)
                {
                    foreach (var constant in constants.Keys)
                    {
                        if (token.Value.Contains(constant))
                        {
                            token.Value = token.Value.Replace(constant, constants[constant]);
                        }
                    }
                }

                if (token.Value == "FORMULA_INV")
                {
                    inverting = true;
                }
                else if (inverting)
                {
                    this.inverted += token.Value + " ";
                }
                else
                {
                    this.formula += token.Value + " ";
                }
            }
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
