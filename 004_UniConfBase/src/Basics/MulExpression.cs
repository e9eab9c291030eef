/*
 * Multiplication node of the arithmetic expression tree, which ExpressionParser builds for "*".
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class MulExpression : AbstractBinArithExpression
    {
        public MulExpression()
            : base()
        {
            Operator = "*";
        }

        /// <summary>
        /// performs the multiplication
        /// </summary>
        protected override double Operation(double left, double right)
        {
            return left * right;
        }
    }
}
