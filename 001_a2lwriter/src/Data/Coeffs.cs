/*
 * Holds six coefficients parsed from tokens at the positions given by CoefficientsDefinition. A
 * token that fails to parse sets the error flag, but the rest are still read.
 */
namespace DE.Velmerix.Parser.A2L.Data
{
    public class Coeffs : AbstractElement
    {
        private double a;
        private double b;
        private double c;
        private double d;
        private double e;
        private double f;

        internal Coeffs()
        { }

        public double A
        {
            get { return this.a; }
        }

        public double B
        {
            get { return this.b; }
        }

        public double C
        {
            get { return this.c; }
        }

        public double D
        {
            get { return this.d; }
        }

        public double E
        {
            get { return this.e; }
        }

        public double F
        {
            get { return this.f; }
        }

        internal virtual void Parse(Token[] coeffs)
        {
            // A wrong token count is reported to the parser with the first token's line and file,
            // and parsing continues. HasError is set only by the value checks below.
            if (coeffs.Length != 6)
            {
                var ex = new A2LError(coeffs[0].Line, coeffs[0].File, A2l.ErrorCoeffs);
                A2LParser.Instance.AddError(ex);
            }

            // Each coefficient is checked on its own, so several bad tokens still give one error
            // flag and the good ones keep their values.
            if (!coeffs[(int) CoefficientsDefinition.A].TryParse(out this.a))
            {
                this.HasError = true;
            }
            if (!coeffs[(int) CoefficientsDefinition.B].TryParse(out this.b))
            {
                this.HasError = true;
            }
            if (!coeffs[(int) CoefficientsDefinition.C].TryParse(out this.c))
            {
                this.HasError = true;
            }
            if (!coeffs[(int) CoefficientsDefinition.D].TryParse(out this.d))
            {
                this.HasError = true;
            }
            if (!coeffs[(int) CoefficientsDefinition.E].TryParse(out this.e))
            {
                this.HasError = true;
            }
            if (!coeffs[(int) CoefficientsDefinition.F].TryParse(out this.f))
            {
                this.HasError = true;
            }
        }
    }
}
