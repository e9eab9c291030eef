/*
 * Binary "+" node that adds its two operands as doubles once both have been evaluated to
 * constants.
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class AddExpression : AbstractBinArithExpression
    {
        public AddExpression()
            : base()
        {
            Operator = "+";
        }

        /// <summary>
        /// performs the addition
        /// </summary>
        protected override double Operation(double left, double right)
        {
            return left + right;
        }
    }
}
