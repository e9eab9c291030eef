/*
 * Bitwise exclusive-or node. It accepts string, double or int constants, converts them to int,
 * XORs them and stores the result as a double. It uses the same conversion rules as
 * BitShiftExpression.
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class BitXorExpression : AbstractBinaryExpression, IArithExpression
    {
        public BitXorExpression()
            : base()
        {
            Operator = "^";
        }

        /// <summary>
        /// converts the arguments, and calls the virtual typed Operation()
        /// </summary>
        protected override bool Operation(object left, object right, out object result)
        {
            int leftValue = 0;
            int rightValue = 0;
            bool success = true;

            if (left.GetType() == typeof(string))
            {
                // Strings are parsed as integers with the current culture, so "5" works but "5.0"
                // makes the whole operation fail.
                success = int.TryParse((string)left, out leftValue);
            }
            else if (left.GetType() == typeof(double))
            {
                // Doubles are truncated toward zero before the XOR, e.g. 5.8 ^ 3 becomes 5 ^ 3 =
                // 6.
                leftValue = (int)(double)left;
                success = true;
            }
            else if (left.GetType() == typeof(int))
            {
                leftValue = (int)left;
                success = true;
            }
            else
            {
                success = false;
            }

            if (right.GetType() == typeof(string))
            {
                success &= int.TryParse((string)right, out rightValue);
            }
            else if (right.GetType() == typeof(double))
            {
                rightValue = (int)(double)right;
                success &= success;
            }
            else if (right.GetType() == typeof(int))
            {
                rightValue = (int)right;
                success &= success;
            }
            else
            {
                success = false;
            }

            if (success)
            {
                // The int result is widened to double so that arithmetic parents, which accept
                // only double or string, can fold it further.
                result = (double)Operation(leftValue, rightValue);
            }
            else
            {
                result = success;
            }
            return success;
        }

        /// <summary>
        /// performs the result and returns it
        /// </summary>
        protected virtual int Operation(int left, int right)
        {
            return left ^ right;
        }
    }
}
