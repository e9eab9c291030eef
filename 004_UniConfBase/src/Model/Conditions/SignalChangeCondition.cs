using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Conditions
{
    /// <summary>
    /// A SignalChangeCondition checks whether a single signal has changed.
    /// </summary>
    public class SignalChangeCondition : AbstractSignalCondition
    {
        /// <summary>
        /// The differencial value of the telegram signal required to reset the filter.
        /// </summary>
        private Value delta;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SignalChangeCondition"/> class.
        /// </summary>
        public SignalChangeCondition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalChangeCondition"/> class.
        /// </summary>
        /// <param name="signal">The signal.</param>
        public SignalChangeCondition(ISignal signal)
            : base(signal)
        {
            // The base constructor runs first, so a signal of the wrong kind throws only after
            // base initialization.
            CheckSignalType(signal);
        }

        /// <summary>
        ///         Gets the differential value of the telegram signal required to reset the filter.
        /// </summary>
        /// <value>The differential value.</value>
        public Value Delta
        {
            get
            {
                // The getter has side effects. It clears delta when there is no signal, and
                // replaces it with a zero of the signal's base type when delta is missing or of
                // another base type. A delta for a previous signal is therefore discarded after
                // switching to a signal of a different base type.
                if (Signal == null)
                {
                    delta = null;
                }
                else
                {
                    if (delta == null || delta.ValueType.BaseType != Signal.ValueType.BaseType)
                    {
                        delta = CalculateDefaultValue();
                    } 
                }

                return delta;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the inner sphere between each telegram
        ///     (used to lower the amount of events) check is active.
        /// </summary>
        /// <value>
        ///     <c>true</c> deactivated; otherwise, <c>false</c>.
        /// </value>
        public bool InnerSphere { get; set; }

        /// <summary>
        ///     Gets or sets the observed signal.
        ///     The signal type is checked if the value is not null.
        /// </summary>
        /// <value>The observed signal.</value>
        public override ISignal Signal
        {
            set
            {
                if (value != null)
                {
                    // Only non-null signals are checked. Null clears the signal.
                    CheckSignalType(value);
                }

                base.Signal = value;
            }
        }

        /// <summary>
        ///     Calculates the default value.
        /// </summary>
        /// <returns>The default value.</returns>
        protected Value CalculateDefaultValue()
        {
            Value tmpValue;
            // The new type carries the full default limits of the base type, not the signal's own
            // Min and Max.
            tmpValue = new Value(new VelmerixValueType(this.Signal.ValueType.BaseType));
            switch (tmpValue.ValueType.BaseType)
            {
                case BaseType.Decimal:
                    // The literal types matter here: 0.0 is double, 0L is long and 0UL is ulong,
                    // each matching what ConvertType keeps unchanged for that base type.
                    tmpValue.CurrentValue = 0.0;
                    break;
                case BaseType.Integer:
                    tmpValue.CurrentValue = 0L;
                    break;
                case BaseType.Unsigned:
                    tmpValue.CurrentValue = 0UL;
                    break;
            }

            return tmpValue;
        }

        /// <summary>
        ///     Checks whether the signal is of signed signal base type (otherwise exception will be thrown).
        /// </summary>
        /// <param name="signal">The signal.</param>
        private static void CheckSignalType(ISignal signal)
        {
            // Only Signed and Vehspd signals are accepted.
            if ((signal.SignalType.BaseType != SignalBaseType.Signed) &&
                (signal.SignalType.BaseType != SignalBaseType.Vehspd))
            {
                throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Creates a deep copy of the SignalChangeCondition object without casting.
        /// </summary>
        /// <returns>the deep copy object as object.</returns>
        public override object DeepClone()
        {
            SignalChangeCondition clone = null;

            if (this.Signal != null)
            {
                // Uses the signal constructor, so the type check runs again. The clone refers to
                // the same signal object.
                clone = new SignalChangeCondition(this.Signal);
            }
            else
            {
                clone = new SignalChangeCondition();
            }

            DeepCloneFields(clone);
            return clone;
        }

        /// <summary>
        /// Copies the class instance fields to destination in case of DeepClone call.
        /// </summary>
        /// <param name="clone">destination object.</param>
        protected override void DeepCloneFields(Condition clone)
        {
            base.DeepCloneFields(clone);

            SignalChangeCondition scC = (SignalChangeCondition)clone;
            // Reads the field rather than Delta, so no default is computed here. The clone gets
            // its own Value object.
            scC.delta = new Value(this.delta);
            scC.InnerSphere = this.InnerSphere;
        }
    }
}
