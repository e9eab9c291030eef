/*
 * Binary "&&" node; both operands are already evaluated constants when Operation runs, so the
 * non-short-circuit & gives the same result.
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class AndExpression : AbstractBinBoolExpression
    {

        public AndExpression()
            : base()
        {
            Operator = "&&";
        }


        /// <summary>
        /// performs boolean AND operation
        /// </summary>
        protected override bool Operation(bool left, bool right)
        {
            return left & right;
        }
    }
}
