/*
 * Shift node whose direction is chosen by a flag, and that flag also sets the displayed operator
 * to "<<" or ">>". Unlike the double-based arithmetic base, it accepts string, double and int
 * constants, converts them to int and shifts. The result is returned boxed as double, so
 * arithmetic parents that take only double or string can fold it further.
 */
namespace DE.Velmerix.UniConf.Base.Basics
{
    public class BitShiftExpression : AbstractBinaryExpression, IArithExpression
    {
        bool leftShift;

        public BitShiftExpression(bool leftShift)
            :base()
        {
            if (leftShift)
            {
                Operator = "<<";
            }
            else
            {
                Operator = ">>";
            }

            this.leftShift = leftShift;
        }

        public bool LeftShift
        {
            get { return leftShift; }
            // Setting the flag also rewrites Operator, so ValueString keeps matching the shift
            // direction.
            set 
            {
                if (value)
                {
                    Operator = "<<";
                }
                else
                {
                    Operator = ">>";
                }
                leftShift = value; 
            }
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
                // Strings are parsed as plain integers with the current culture, so "2.5" fails
                // here even though a double 2.5 would be truncated.
                success = int.TryParse((string)left, out leftValue);
            }
            else if (left.GetType() == typeof(double))
            {
                // Doubles are truncated toward zero, e.g. 3.9 becomes 3 and -3.9 becomes -3.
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
                // The result is boxed as double rather than int so that the folded ConstExpression
                // can feed AbstractBinArithExpression parents.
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
            int res;
            if (leftShift)
            {
                // C# uses only the low five bits of an int shift count, so 1 << 33 equals 1 << 1 =
                // 2.
                res = left << right;
            }
            else
            {
                // For int, >> keeps the sign: -8 >> 1 is -4.
                res = left >> right;
            }
            return res;
        }
    }
}
