/*
 * Unary node that computes e raised to its operand. The child is evaluated first. Once it folds to
 * a constant, that constant's string or double value is replaced by Math.Exp of it; otherwise the
 * node is kept for later evaluation.
 */
using System;
using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Basics
{
    public class ExpExpression : AbstractUnaryExpression, IArithExpression
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ExpExpression()
            :base()
        {
        }

        /// <summary>
        /// a string respresentation of the expression
        /// </summary>
        public override string ValueString
        {
            get
            {
                if (Expression != null)
                {
                    return "exp" + "(" + Expression.ValueString + ")";
                }
                else
                {
                    return string.Empty;
                }

            }
        }

        /// <summary>
        /// performs the exponential function
        /// </summary>
        public override IExpression Evaluate()
        {
            IExpression result;
            // The evaluated child is stored back, so partial simplification is kept even when no
            // constant results.
            Expression = Expression.Evaluate();
            if (Expression.GetType() == typeof(ConstExpression))
            {
                ConstExpression expr = (ConstExpression)Expression;
                double res = 0;
                if (expr.Value.GetType() == typeof(string))
                {
                    if (!double.TryParse((string)expr.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out res))
                    {
                        // A string that cannot be parsed leaves the node unevaluated instead of
                        // failing.
                        return this;
                    }
                }
                else if (expr.Value.GetType() == typeof(double))
                {
                    res = (double)expr.Value;
                }
                // The existing ConstExpression is updated in place and returned, e.g. a value of 1
                // becomes about 2.718.
                expr.Value = Math.Exp(res);
                result = expr;
            }
            else
            {
                result = this;
            }

            return result;
        }
    }
}
