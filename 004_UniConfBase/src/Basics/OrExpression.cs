/*
 * Boolean OR node of the expression tree, shown with the operator "||".
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class OrExpression : AbstractBinBoolExpression
    {

        public OrExpression()
            : base()
        {
            Operator = "||";
        }


        /// <summary>
        /// performs boolean OR operation
        /// </summary>
        protected override bool Operation(bool left, bool right)
        {
            // Both operands are already evaluated bool values, so the non-short-circuit | gives
            // the same result as ||.
            return left | right;
        }
    }
}
