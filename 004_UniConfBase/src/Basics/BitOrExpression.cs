/*
 * Binary "|" node that truncates both double operands to int and ORs them, e.g. 4.7 | 1 gives 5.
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class BitOrExpression : AbstractBinArithExpression
    {
        public BitOrExpression()
            : base()
        {
            Operator = "|";
        }

        /// <summary>
        /// performs bit or
        /// </summary>
        protected override double Operation(double left, double right)
        {
            return (int)left | (int)right;
        }
    }
}
