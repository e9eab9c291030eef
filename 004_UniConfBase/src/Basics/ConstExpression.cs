/*
 * Leaf node that holds an already known value. Binary and unary nodes check for it before folding
 * and create it for folded results. Evaluate returns the node itself. Contains and Remove compare
 * the stored value by reference instead of looking into a child.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Basics
{
    public class ConstExpression : AbstractUnaryExpression, IArithExpression, IBoolExpression
    {
        object value;

        /// <summary>
        /// default constructor
        /// </summary>
        public ConstExpression()
            : base()
        {
        }

        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                // Value cannot be set to null, but a new instance holds null until it is assigned.
                if (value != null)
                {
                    this.value = value;
                }
                else
                {
                    MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new ArgumentNullException(method.Name, Resources.ArgumentNullException);
                }
            }
        }

        public override string ValueString
        {
            get
            {
                if (value != null)
                {
                    // Double and int use the invariant culture, so 2.5 prints as "2.5" with a
                    // point on every locale; other types use their own ToString, e.g. a bool
                    // prints "True".
                    if (value.GetType() == typeof(double))
                    {
                        return ((double)value).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (value.GetType() == typeof(int))
                    {
                        return ((int)value).ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        return value.ToString();
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// For a const expression the result is just the contained value.
        /// </summary>
        /// <returns>the contained value</returns>
        public override IExpression Evaluate()
        {
            return this;
        }

        public override bool Contains(object operand)
        {
            // == on object compares references, so the caller must pass the same instance that is
            // stored in Value; an equal number boxed separately does not match.
            return value == operand;
        }

        public override IExpression Remove(object operand)
        {
            if (value == operand)
            {
                return null;
            }
            return this;
        }
    }
}
