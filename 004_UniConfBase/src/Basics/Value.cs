using System;
using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// A value of a given <see cref="VelmerixValueType"/>.
    /// </summary>
    [Serializable]
    public class Value
    {
        private object currentValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Value"/> class of the given type.
        /// </summary>
        public Value(VelmerixValueType valueType)
        {
            // The == operator on VelmerixValueType handles null operands, so this comparison does
            // not dereference valueType.
            if (valueType == null)
            {
                throw new ArgumentNullException(nameof(valueType));
            }
            ValueType = valueType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Value"/> class as a copy of another value.
        /// </summary>
        public Value(Value value)
            : this(value?.ValueType)
        {
            // A null source never gets here, because the chained constructor already throws
            // ArgumentNullException for the null type.
            currentValue = value.currentValue;
        }

        /// <summary>
        /// The type of the value.
        /// </summary>
        public VelmerixValueType ValueType
        {
            get;
            private set;
        }

        /// <summary>
        /// The value itself, converted to the internal type of the base type
        /// (ulong for unsigned, long for integer, double for decimal).
        /// </summary>
        public object CurrentValue
        {
            get
            {
                return currentValue;
            }
            set
            {
                // Widen has to run first because ConvertType only recognizes long, ulong and
                // double. For example, an int 5 on an unsigned type is stored as 5UL. Other types,
                // such as strings, are stored unchanged.
                currentValue = value == null ? null : ValueType.ConvertType(Widen(value));
            }
        }

        /// <summary>
        /// Widens the smaller numeric types to long, ulong or double, which the value type converts.
        /// </summary>
        private static object Widen(object value)
        {
            switch (value)
            {
                case sbyte _:
                case short _:
                case int _:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case byte _:
                case ushort _:
                case uint _:
                    return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                case float _:
                case decimal _:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        public override string ToString()
        {
            // Uses the invariant culture, so 1.5 renders as "1.5" on every machine. A null value
            // renders as an empty string.
            return Convert.ToString(currentValue, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
