/*
 * Holds a factor and offset read from two tokens. A wrong token count is reported to the parser,
 * and each unparsable value sets the error flag.
 */
namespace DE.Velmerix.Parser.A2L.Data
{
    public class CoeffsLinear : AbstractElement
    {
        private double a;
        private double b;

        internal CoeffsLinear()
        { }

        public double Factor
        {
            get { return this.a; }
        }

        public double Offset
        {
            get { return this.b; }
        }

        internal virtual void Parse(Token[] coeffs)
        {
            if (coeffs.Length != 2)
            {
                var ex = new A2LError(coeffs[0].Line, coeffs[0].File, A2l.ErrorCoeffs);
                A2LParser.Instance.AddError(ex);
            }
            // Both values are parsed even after a count error, so a partial result can remain.
            if (!coeffs[(int) CoefficientsLinearDefinition.Factor].TryParse(out this.a))
            {
                this.HasError = true;
            }
            if (!coeffs[(int) CoefficientsLinearDefinition.Offset].TryParse(out this.b))
            {
                this.HasError = true;
            }
        }
    }
}
