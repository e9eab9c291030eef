namespace DE.Velmerix.UniConf.Base.Basics
{
    public class ModExpression : AbstractBinArithExpression
    {
        public ModExpression()
            : base()
        {
            Operator = "%";
        }

        /// <summary>
        /// performs the modulo (remainder of the division)
        /// </summary>
        protected override double Operation(double left, double right)
        {
            // The result has the sign of left, e.g. -7 % 3 is -1; modulo 0 gives NaN.
            return left % right;
        }
    }
}
