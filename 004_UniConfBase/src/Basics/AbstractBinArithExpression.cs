/*
 * Shared base for arithmetic operators that work in double. It turns the two constant operands
 * into doubles and passes them to the subclass's typed Operation.
 * AbstractBinaryExpression.Evaluate calls the object overload only when both children are
 * ConstExpressions. A false return keeps the tree as it is instead of folding it into a new
 * constant.
 */
using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// base class for binary arthimetic expressions, abstract
    /// </summary>
    public abstract class AbstractBinArithExpression : AbstractBinaryExpression, IArithExpression
    {
        /// <summary>
        /// operation is done in double tpye
        /// </summary>
        protected abstract double Operation(double left, double right);

        protected override bool Operation(object left, object right, out object result)
        {
            double leftVal = 0;
            double rightVal = 0;
            bool success = true;

            if (left.GetType() == typeof(string))
            {
                // Parsing uses the invariant culture with Float and AllowThousands, so "1,234.5"
                // becomes 1234.5 whatever the machine's locale is.
                success = double.TryParse((string)left, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out leftVal);
            }
            else if (left.GetType() == typeof(double))
            {
                leftVal = (double)left;
                success = true;
            }
            else
            {
                // Only string and double operands are accepted here; a boxed int or bool makes the
                // whole operation fail.
                success = false;
            }

            if (right.GetType() == typeof(string))
            {
                success &= double.TryParse((string)right, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out rightVal);
            }
            else if (right.GetType() == typeof(double))
            {
                rightVal = (double)right;
                success &= success;
            }
            else
            {
                success = false;
            }

            if (success)
            {
                result = Operation(leftVal, rightVal);
            }
            else
            {
                result = success;
            }
            return success;
        }
    }
}
