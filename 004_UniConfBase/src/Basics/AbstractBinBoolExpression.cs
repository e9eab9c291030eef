/*
 * Base for boolean operators. It converts both constant operands to bool and passes them to the
 * subclass's typed Operation. If a conversion is not possible it reports failure, and
 * AbstractBinaryExpression.Evaluate then leaves the tree unfolded.
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// base class for binary boolean expressions, abstract
    /// </summary>
    public abstract class AbstractBinBoolExpression : AbstractBinaryExpression, IBoolExpression
    {
        /// <summary>
        /// operation is done in bool tpye
        /// </summary>
        protected abstract bool Operation(bool left, bool right);

        protected override bool Operation(object left, object right, out object result)
        {
            bool leftVal = false;
            bool rightVal = false;
            bool success = true;

            if (left.GetType() == typeof(string))
            {
                // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
                // whitespace, while "1" or "yes" fail.
                success = bool.TryParse((string)left, out leftVal);
            }
            else if (left.GetType() == typeof(bool))
            {
                leftVal = (bool)left;
                success = true;
            }
            else
            {
                success = false;
            }

            if (right.GetType() == typeof(string))
            {
                success &= bool.TryParse((string)right, out rightVal);
            }
            else if (right.GetType() == typeof(bool))
            {
                rightVal = (bool)right;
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
                // On failure the out value is the boxed false flag, so callers must check the
                // return value and never read this as an operation result.
                result = success;
            }
            return success;
        }
    }
}
