/*
 * Binary arithmetic expression that subtracts its right operand from its left, shown with the '-'
 * operator.
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class SubExpression : AbstractBinArithExpression
    {
        public SubExpression()
            : base()
        {
            Operator = "-";
        }

        /// <summary>
        /// performs the subtraction
        /// </summary>
        protected override double Operation(double left, double right)
        {
            // Order matters: left 5 and right 3 give 2, not -2.
            return left - right;
        }
    }
}
