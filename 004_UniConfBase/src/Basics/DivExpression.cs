/*
 * Binary "/" node that divides as doubles; division by zero follows IEEE rules and gives infinity
 * or NaN instead of throwing.
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class DivExpression : AbstractBinArithExpression
    {
        public DivExpression()
            : base()
        {
            Operator = "/";
        }

        /// <summary>
        /// performs division
        /// </summary>
        protected override double Operation(double left, double right)
        {
            return left / right;
        }
    }
}
