/*
 * Binary "&" node that truncates both double operands to int before the bitwise AND, e.g. 6.9 & 3
 * becomes 6 & 3 = 2.
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class BitAndExpression : AbstractBinArithExpression
    {
        public BitAndExpression()
            : base()
        {
            Operator = "&";
        }

        /// <summary>
        /// performs the bit and
        /// </summary>
        protected override double Operation(double left, double right)
        {
            return ((int)left & (int)right);
        }
    }
}
