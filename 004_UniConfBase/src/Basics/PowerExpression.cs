/*
 * Power node that ExpressionParser builds for pow(a, b). It computes its result with Math.Pow and
 * prints itself in function form.
 */
using System;

namespace DE.Velmerix.UniConf.Base.Basics
{
    public class PowerExpression : AbstractBinArithExpression
    {
        public PowerExpression()
            : base()
        {
            Operator = "pow";
        }

        /// <summary>
        /// a string respresentation of the expression
        /// </summary>
        public override string ValueString
        {
            get
            {
                if (Left != null && Right != null)
                {
                    // Prints the same function syntax "pow(a,b)" that ExpressionParser reads,
                    // rather than an infix operator.
                    return "pow" + "(" + Left.ValueString + "," + Right.ValueString + ")";
                }
                else
                {
                    // If either operand is missing, the node prints as empty.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// raises left to the power of right
        /// </summary>
        protected override double Operation(double left, double right)
        {
            return Math.Pow(left, right);
        }
    }
}
