using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// negation of an expression: boolean NOT for a boolean operand, minus for a numeric operand
    /// </summary>
    public class Negation : AbstractUnaryExpression, IBoolExpression, IArithExpression
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public Negation()
            : base()
        {
            // The parser sets Operator to '-' for numeric negation; '!' is the default for boolean
            // use.
            Operator = "!";
        }

        /// <summary>
        /// evaluates the operand. If it evaluates to a ConstExpression a new ConstExpression with the
        /// negated value is returned (NOT of a bool, minus of a number), else this Negation.
        /// </summary>
        public override IExpression Evaluate()
        {
            IExpression result = this;
            Expression = Expression.Evaluate();

            // The check is on the exact type, so classes derived from ConstExpression are not
            // folded.
            if (Expression.GetType() == typeof(ConstExpression))
            {
                object value = ((ConstExpression)Expression).Value;
                bool boolValue;
                double doubleValue;

                if (value.GetType() == typeof(bool))
                {
                    result = new ConstExpression() { Value = !(bool)value };
                }
                else if (value.GetType() == typeof(double))
                {
                    result = new ConstExpression() { Value = -(double)value };
                }
                else if (value.GetType() == typeof(string))
                {
                    // 'true' and 'false' are tried before numbers; '2.5' gives -2.5, while other
                    // strings, such as identifiers, leave this Negation unevaluated.
                    if (bool.TryParse((string)value, out boolValue))
                    {
                        result = new ConstExpression() { Value = !boolValue };
                    }
                    else if (double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                    {
                        result = new ConstExpression() { Value = -doubleValue };
                    }
                }
            }

            return result;
        }
    }
}
