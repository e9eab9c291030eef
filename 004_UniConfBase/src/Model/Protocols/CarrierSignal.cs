using System;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model.Functions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols
{
    /// <summary>
    /// <para>
    /// Class represents a common part for all signals used in UniConf application with UcfsDll.
    /// </para>
    /// </summary>
    public abstract class CarrierSignal : AbstractSignal
    {
        #region Constructors

        /// <summary>
        /// Function defaults to FactorOffset and format and unit to empty strings, so ValueType can
        /// be derived at once and neither string starts as null.
        /// </summary>
        protected CarrierSignal()
            : base()
        {
            this.Function = new FactorOffset();

            this.format = string.Empty;
            this.unit = string.Empty;
        }

        #endregion Constructors

        #region attributes and properties

        private string format;

        private string unit;

        public virtual ByteOrder ByteOrder { get; set; }

        public virtual uint DataOffset { get; set; }

        /// <summary>
        /// printf-style based number formatting:
        /// Sample-Format: 0.### ; (the characters have the following meaning:
        /// 0 visualizes the greatest digit in the value, for example 0.### means that a value 28.2456 would be represented as 28
        /// # reduces decimal points for viewing. the more ### behind the 0 the more decimal points would be visualized
        /// </summary>
        public virtual string Format
        {
            get => this.format;

            set
            {
                // Null is stored as an empty string, so the getter never returns null.
                if (value == null)
                {
                    this.format = string.Empty;
                }
                else
                {
                    this.format = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets unit of this <see cref="ISignal">signal</see>.
        /// </summary>
        public virtual string Unit
        {
            get => this.unit;
            // Null is rejected, and the exception carries the accessor's method name as the
            // parameter name.
            set => this.unit = value ?? throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
        }

        /// <summary>
        /// Calculates valueType with signaltype and function
        /// </summary>
        public override VelmerixValueType ValueType
        {
            get
            {
                // The cast to object forces a reference null check. The type is computed once and
                // cached, so later changes to Function or SignalType are not reflected until the
                // internal setter replaces it.
                if (((object)base.ValueType) == null)
                {
                    base.ValueType = Calculate(this.Function, this.SignalType);
                }

                return base.ValueType;
            }

            internal set
            {
                base.ValueType = value;
            }
        }

        #endregion attributes and properties

        #region methods

        /// <summary>
        /// Calculates minimum and maximum value for signal with given function
        /// </summary>
        private static VelmerixValueType Calculate(IFunction function, SignalType type)
        {
            // Derives the value type and range of the physical value from the raw type limits and
            // the function.
            VelmerixValueType result;
            Value min;
            Value max;

            // Calculate Min and Max Values depending of baseType of value
            byte[] valueBuffer = new byte[8];          // 8 is maximum length of any datatype in this function
            switch (type.BaseType)
            {
                case SignalBaseType.Unsigned:
                    type.GetMin().CopyTo(valueBuffer, 0);
                    min = new Value(new VelmerixValueType(DE.Velmerix.UniConf.Base.Basics.BaseType.Unsigned)) { CurrentValue = BitConverter.ToUInt64(valueBuffer, 0) };
                    valueBuffer.Initialize();

                    type.GetMax().CopyTo(valueBuffer, 0);
                    max = new Value(new VelmerixValueType(DE.Velmerix.UniConf.Base.Basics.BaseType.Unsigned)) { CurrentValue = BitConverter.ToUInt64(valueBuffer, 0) };
                    break;

                case SignalBaseType.Signed:
                    type.GetMin().CopyTo(valueBuffer, 0);
                    // The minimum bytes are read as a magnitude and negated, so 128 becomes -128.
                    min = new Value(new VelmerixValueType(DE.Velmerix.UniConf.Base.Basics.BaseType.Integer)) { CurrentValue = BitConverter.ToInt64(valueBuffer, 0) * (-1) };
                    valueBuffer.Initialize();

                    type.GetMax().CopyTo(valueBuffer, 0);
                    max = new Value(new VelmerixValueType(DE.Velmerix.UniConf.Base.Basics.BaseType.Integer)) { CurrentValue = BitConverter.ToInt64(valueBuffer, 0) };
                    break;

                case SignalBaseType.Float:
                    type.GetMin().CopyTo(valueBuffer, 0);
                    // Only the first four bytes are read, as a single, then widened to double.
                    min = new Value(new VelmerixValueType(DE.Velmerix.UniConf.Base.Basics.BaseType.Decimal)) { CurrentValue = (double)BitConverter.ToSingle(valueBuffer, 0) };
                    valueBuffer.Initialize();

                    type.GetMax().CopyTo(valueBuffer, 0);
                    max = new Value(new VelmerixValueType(DE.Velmerix.UniConf.Base.Basics.BaseType.Decimal)) { CurrentValue = (double)BitConverter.ToSingle(valueBuffer, 0) };
                    break;

                case SignalBaseType.Double:
                // Any other base type is read as an 8-byte double.
                default:
                    type.GetMin().CopyTo(valueBuffer, 0);
                    min = new Value(new VelmerixValueType(DE.Velmerix.UniConf.Base.Basics.BaseType.Decimal)) { CurrentValue = BitConverter.ToDouble(valueBuffer, 0) };
                    valueBuffer.Initialize();

                    type.GetMax().CopyTo(valueBuffer, 0);
                    max = new Value(new VelmerixValueType(DE.Velmerix.UniConf.Base.Basics.BaseType.Decimal)) { CurrentValue = BitConverter.ToDouble(valueBuffer, 0) };
                    break;
            }

            // Factor helps with negative values
            var factorOffset = function as FactorOffset;
            // A negative factor is treated as reversing the order, so the result of the type's max
            // becomes the new min and the result of its min the new max.
            if (factorOffset != null && factorOffset.Factor < 0)
            {
                // max min (min of type is neg number, becomes pos number with factor neg) max
                var calculatedMax = factorOffset.Calculate(min);
                min = factorOffset.Calculate(max);
                max = calculatedMax;
            }
            else if (factorOffset != null && factorOffset.Factor > 0)
            {
                min = factorOffset.Calculate(min);
                max = factorOffset.Calculate(max);
            }
            else
            {
                // Also reached with a factor of exactly 0 or with another function type; function
                // must not be null here.
                min = function.Calculate(min);
                max = function.Calculate(max);
            }

            // Calculate valueType out of calculated minvalue maxvalue baseType
            if (min.ValueType == max.ValueType)
            {
                result = min.ValueType;
            }
            else if (min.ValueType.BaseType == BaseType.Decimal || max.ValueType.BaseType == BaseType.Decimal)
            {
                result = new VelmerixValueType(BaseType.Decimal);
            }
            else if (min.ValueType.BaseType == BaseType.Integer)
            {
                result = new VelmerixValueType(BaseType.Integer);
            }
            else
            {
                throw new InvalidOperationException(Resources.InvalidOperationException);
            }

            result.Min = min.CurrentValue;
            result.Max = max.CurrentValue;
            return result;
        }

        #endregion methods
    }
}
