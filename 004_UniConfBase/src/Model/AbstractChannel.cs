using DE.Velmerix.UniConf.Base.Basics;
using System;
using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Common base class for channels.
    /// </summary>
    public abstract class AbstractChannel : AbstractSignal, IChannel {
        /// <summary>
        /// The used signal.
        /// </summary>
        protected ISignal signal;

        /// <summary>
        /// Gets or sets the cycletime for this channel
        /// </summary>
        /// <remarks>A cycletime of 0 indicates running on event mode</remarks>
        /// <value>
        /// The cycletime in milliseconds.
        /// </value>
        public abstract uint Rate { get; set; }

        /// <summary>
        /// Gets or sets the signal to be measured.
        /// </summary>
        /// <value>
        /// The signal.
        /// </value>
        public virtual ISignal Signal {
            get => this.signal;
            set {
                // The equality check keeps a repeated assignment from removing and re-adding this
                // channel. The old signal drops this channel from UsedBy before the field changes,
                // and the new one gains it afterwards, so UsedBy follows every change made through
                // this setter. Null on either side is skipped.
                if (value != this.signal) {
                    this.signal?.UsedBy.Remove(this);
                    this.signal = value;
                    this.signal?.UsedBy.Add(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the owning group.
        /// </summary>
        /// <value>
        /// The owning group.
        /// </value>
        public virtual IGroup Group { get; set; }

        /// <summary>
        /// Gets or sets the measured function.
        /// </summary>
        /// <value>
        /// The function.
        /// </value>
        public override IFunction Function {
            // A function set on the channel itself wins. Otherwise the signal's function is
            // reported, which requires a signal to be assigned.
            get => base.Function != null ? base.Function : this.signal.Function;
        }

        /// <summary>
        /// Gets or sets the measuring device.
        /// </summary>
        /// <value>
        /// The measuring device.
        /// </value>
        /// <exception cref="NotSupportedException"></exception>
        public override IMeasureDevice MeasureDevice {
            // The device always comes from the signal and a channel cannot carry its own, so the
            // setter always throws.
            get => this.signal.MeasureDevice;
            set => throw new NotSupportedException(Resources.ExceptionChannelDeviceSet);
        }

        /// <summary>
        /// Gets or sets the type of the measurement data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        /// <exception cref="System.InvalidOperationException">
        /// </exception>
        public override SignalType SignalType {
            get {
                // A channel has no type of its own; without a signal there is nothing to report.
                if (this.signal == null) {
                    var method = System.Reflection.MethodBase.GetCurrentMethod();
                        throw new InvalidOperationException(Resources.InvalidOperationExceptionType);
                    }

                return this.signal.SignalType;
            }
            // The type is fixed by the signal and can never be set on the channel.
            set {
                var method = System.Reflection.MethodBase.GetCurrentMethod();
                throw new InvalidOperationException(Resources.InvalidOperationExceptionTypeSet);
            }
        }

        /// <summary>
        /// Gets or sets the value type of the measurement data.
        /// </summary>
        /// <value>
        /// The type of the value.
        /// </value>
        public override VelmerixValueType ValueType {
            get {
                if (this.signal == null) {
                    var method = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionType);
                }

                return this.signal.ValueType;
            }
        }

        /// <summary>
        /// Determines whether the value has a valid type.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// <c>true</c> if the value has a valid type; otherwise, if the datatype is not compatible <c>false</c>.
        /// </returns>
        protected bool IsValidType(object value) {
            // Requires a non-null value and an assigned signal. Native types are checked against
            // the signal's base type. Strings must parse under the invariant culture, e.g. "1.5"
            // passes for Double but "1,5" does not.
            bool isValid = true;
            string s = null;
            if (value.GetType() == typeof(string)) {
                s = (string) value;
            }
            switch (signal.SignalType.BaseType) {
                case SignalBaseType.Double: {
                        // Double also accepts float values.
                        if ((value.GetType() != typeof(double)) && (value.GetType() != typeof(float)) && (value.GetType() != typeof(string))) {
                            isValid = false;
                        }

                        if (value.GetType() == typeof(string)) {
                            Double dummy;
                            isValid = Double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out dummy);
                        }
                        break;
                    }
                case SignalBaseType.Float: {
                        // Float accepts only float values, not double.
                        if ((value.GetType() != typeof(Single)) && (value.GetType() != typeof(string))) {
                            isValid = false;
                        }
                        if (value.GetType() == typeof(string)) {
                            float dummy;
                            isValid = Single.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out dummy);
                        }
                        break;
                    }
                case SignalBaseType.Signed: {
                        // Signed accepts int or long. Strings are checked against the long range,
                        // e.g. "-5" passes and "9223372036854775808" fails.
                        if ((value.GetType() != typeof(int)) && (value.GetType() != typeof(long)) && (value.GetType() != typeof(string))) {
                            isValid = false;
                        }
                        if (value.GetType() == typeof(string)) {
                            long dummy;
                            isValid = long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out dummy);
                        }
                        break;
                    }
                case SignalBaseType.Unsigned: {
                        // Unsigned accepts uint or ulong. A string such as "-1" fails the ulong
                        // parse.
                        if ((value.GetType() != typeof(uint)) && (value.GetType() != typeof(ulong)) && (value.GetType() != typeof(string))) {
                            isValid = false;
                        }
                        if (value.GetType() == typeof(string)) {
                            ulong dummy;
                            isValid = ulong.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out dummy);
                        }
                        break;
                    }
                // Unknown base types reject every value except the empty string handled below.
                default: {
                        isValid = false;
                        break;
                    }
            }

            // This runs after the switch, so an empty string passes for every base type, including
            // those the switch rejects.
            if (value.GetType() == typeof(string)) {
                isValid = isValid || string.IsNullOrEmpty(s);
            }
            return isValid;
        }
    }
}
