using System;
using System.Linq;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// encapsulation of type for values.
    /// </summary>
    public class VelmerixValueType
    {
        object min;
        object max;

        /// <summary>
        /// Constructor sets basetype and related min and max to overall min and max of the basetype
        /// </summary>
        public VelmerixValueType(BaseType type)
        {
            // Min and Max go through ConvertType, which casts according to BaseType. BaseType is
            // only assigned after this switch. Any base type not listed leaves Min and Max null.
            switch (type)
            {
                case BaseType.Integer:
                    Min = (long)System.Int64.MinValue;
                    Max = (long)System.Int64.MaxValue;
                    break;
                case BaseType.Decimal:
                    Min = (double)double.MinValue;
                    Max = (double)double.MaxValue;
                    break;
                case BaseType.Unsigned:
                    Min = (ulong)ulong.MinValue;
                    Max = (ulong)ulong.MaxValue;
                    break;
            }
            BaseType = type;
        }

        /// <summary>
        /// The base type of a value: 
        /// unsigned (ulong is the internal c# type), integer (long is the internal c# type), decimal (double is the internal c# type)
        /// </summary>
        public BaseType BaseType
        {
            get;
            protected set;
        }


        /// <summary>
        /// The minimum value depending in the basetype. Changed dynamically if you try to set a different type. 
        /// </summary>
        public object Min
        {
            get
            {
                return min;
            }
            set
            {
                min = ConvertType(value);
            }
        }

        /// <summary>
        /// The maximum value depending in the basetype. Changed dynamically if you try to set a different type. 
        /// </summary>
        public object Max
        {
            get
            {
                return max;
            }
            set
            {
                max = ConvertType(value);
            }
        }

        public static bool operator ==(VelmerixValueType left, VelmerixValueType right)
        {
            bool equals;
            // object.Equals is used here because == on the operands would call this operator
            // again.
            if (!object.Equals(left, null) && !object.Equals(right, null))
            {
                // Min and Max are compared as boxed values, so a long limit never equals a double
                // limit even when both hold the same number.
                equals = (left.BaseType == right.BaseType) && left.Min.Equals(right.Min) && left.Max.Equals(right.Max);
            }
            else
            {
                // True only when both sides are null.
                equals =  object.Equals(left, null) == object.Equals(right, null);
            }
            return equals;
        }

        public static bool operator !=(VelmerixValueType left, VelmerixValueType right)
        {
            return !(left == right);
        }

        public bool IsOfType(Value value)
        {
            // Relies on the == operator, so a different instance with the same base type and
            // limits counts as the same type. value must not be null.
            return value.ValueType == this;
        }

        public override bool Equals(object obj)
        {
            // Equals and GetHashCode remain reference-based. Only the == and != operators compare
            // base type and limits.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        /// <summary>
        /// Convenciience function, casts the value to the base type
        /// </summary>
        private object Cast(long value)
        {
            object newValue;
            switch (BaseType)
            {
                case BaseType.Decimal:
                    newValue = (double)value;
                    break;
                case BaseType.Unsigned:
                    // The cast is unchecked, so negative input wraps. For example, -1 becomes
                    // 18446744073709551615.
                    newValue = (ulong)value;
                    break;
                // Covers Integer and any other base type.
                default: //Integer:
                    newValue = value;
                    break;
            }

            return newValue;
        }

        private object Cast(ulong value)
        {
            object newValue;
            switch (BaseType)
            {
                case BaseType.Integer:
                    // Values above long.MaxValue wrap. For example, ulong.MaxValue becomes -1.
                    newValue = (long)value;
                    break;
                case BaseType.Decimal:
                    newValue = (double)value;
                    break;
                default: //Unsigned:
                    newValue = value;
                    break;
            }

            return newValue;
        }

        private object Cast(double value)
        {
            object newValue;
            switch (BaseType)
            {
                case BaseType.Integer:
                    // Truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
                    newValue = (long)value;
                    break;
                case BaseType.Unsigned:
                    // Truncates toward zero, so 3.7 becomes 3.
                    newValue = (ulong)value;
                    break;
                default:
                    newValue = value;
                    break;
            }

            return newValue;
        }

        /// <summary>
        /// Converts an arbitrary value to the types internal supported type 
        /// if value type differes from the base type.
        /// </summary>
        internal object ConvertType(object value)
        {
            object convertedValue;
            // value must not be null. Types other than double, long and ulong are returned
            // unchanged.
            Type valueType = value.GetType();

            //cast to own base type if the type does not correspond the evaluated basetype
            if (valueType == typeof(double))
            {
                convertedValue = Cast((double)value);
            }
            else if(valueType == typeof(long))
            {
               convertedValue = Cast((long)value);
            }
            else if(valueType == typeof(ulong))
            {
                convertedValue = Cast((ulong)value);
            }
            else
            {
                convertedValue = value;
            }
            return convertedValue;
        }
    }
}
