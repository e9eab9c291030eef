using System;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.Conditions
{
    /// <summary>
    /// A RangeCondition realises the RTE signal range test.
    /// The condition is true when the signal is in range between "Min" and "Max".
    /// </summary>
    public class RangeCondition : AbstractSignalCondition
    {
        /// <summary>
        /// Both bounds stay null until a signal is given, and Check fails while either is null.
        /// </summary>
        private Value max;
        private Value min;

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeCondition"/> class.
        /// </summary>
        public RangeCondition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeCondition"/> class.
        /// </summary>
        /// <param name="signal">The signal.</param>
        public RangeCondition(ISignal signal)
            : base(signal)
        {
            // Bounds start at the full range of the signal's value type.
            min = new Value(signal.ValueType)
            {
                CurrentValue = signal.ValueType.Min
            };
            max = new Value(signal.ValueType)
            {
                CurrentValue = signal.ValueType.Max
            };
        }

        /// <summary>
        ///     Gets or sets the observed signal.
        ///     The valid value range will be set to full value range of signal if it is not null.
        /// </summary>
        /// <value>The observed signal.</value>
        public override ISignal Signal
        {
            set
            {
                // Order matters: setting a signal replaces any bounds set earlier with the full
                // range, so assign Signal before Min and Max. Setting null leaves the old bounds
                // in place.
                base.Signal = value;
                if (value != null)
                {
                    this.min = new Value(value.ValueType)
                    {
                        CurrentValue = value.ValueType.Min
                    };
                    this.max = new Value(value.ValueType)
                    {
                        CurrentValue = value.ValueType.Max
                    };
                }
            }
        }

        /// <summary>
        ///     Gets or sets the maximum value of the valid value range.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">The value is null.</exception>
        /// <exception cref="System.InvalidOperationException">
        ///     The signal has not been set.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        ///     The value type does not match the signal type.
        /// </exception>
        public Value Max
        {
            get
            {
                return this.max;
            }
            set
            {
                // preconditions
                if (value == null)
                {
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }

                // Bounds can only be set once a signal exists, and their value type must match the
                // signal's. No check keeps Min at or below Max.
                if (this.Signal == null)
                {
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionSetSignal);
                }

                if (value.ValueType != this.Signal.ValueType)
                {
                    throw new ArgumentException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentExceptionType);
                }

                // business logic
                this.max = value;
            }
        }

        /// <summary>
        ///     Gets or sets the minimum value of the valid value range.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">The value is null.</exception>
        /// <exception cref="System.InvalidOperationException">
        ///     The signal has not been set.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        ///     The value type does not match the signal type.
        /// </exception>
        public Value Min
        {
            get
            {
                return this.min;
            }
            set
            {
                // preconditions
                if (value == null)
                {
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }

                if (this.Signal == null)
                {
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionSetSignal);
                }

                if (value.ValueType != this.Signal.ValueType)
                {
                    throw new ArgumentException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentExceptionType);
                }

                // business logic
                this.min = value;
            }
        }

        /// <summary>
        /// Creates a deep copy of the RangeCondition object without casting.
        /// </summary>
        /// <returns>the deep copy object as object.</returns>
        public override object DeepClone()
        {
            RangeCondition clone = null;

            if (this.Signal != null)
            {
                // Passing the signal gives the clone full-range bounds first. DeepCloneFields then
                // replaces them with bounds built from this instance's.
                clone = new RangeCondition(this.Signal);
            }
            else
            {
                clone = new RangeCondition();
            }

            this.DeepCloneFields(clone);
            return clone;
        }

        /// <summary>
        /// Copies the class instance fields to destination in case of DeepClone call.
        /// </summary>
        /// <param name="clone">destination object.</param>
        protected override void DeepCloneFields(Condition clone)
        {
            base.DeepCloneFields(clone);

            // Valid only when clone is a RangeCondition. This class's DeepClone always passes one.
            RangeCondition rcC = (RangeCondition)clone;

            // New Value instances are built, so the clone and the original do not share bound
            // objects.
            rcC.min = new Value(this.min);
            rcC.max = new Value(this.max);
        }

        /// <summary>
        /// Checks the condition's preconditions.
        /// </summary>
        /// <returns>true, if preconditions are fulfilled; otherwise false.</returns>
        internal override bool Check()
        {
            // Fails while either bound is null, e.g. after the parameterless constructor when no
            // signal has been set.
            return base.Check() && this.Max != null && this.Min != null;
        }
    }
}
