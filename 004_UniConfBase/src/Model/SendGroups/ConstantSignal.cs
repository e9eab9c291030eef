using System;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.SendGroups
{
    /// <summary>
    /// Constant signal class
    /// </summary>
    public class ConstantSignal : CanSignal
    {
        private SignalType signalType;
        private Value value;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConstantSignal"/> class.
        /// </summary>
        public ConstantSignal()
        {
        }

        /// <summary>
        /// Gets or sets the measure device.
        /// </summary>
        /// <value>The measure device.</value>
        public override IMeasureDevice MeasureDevice { get; set; }

        /// <summary>
        /// Gets or sets the type of the signal.
        /// </summary>
        /// <value>The type of the signal.</value>
        public override SignalType SignalType
        {
            get
            {
                return this.signalType;
            }

            set
            {
                // A null type is ignored silently, and the previous type and value stay in place.
                if (value == null)
                {
                    return;
                }

                this.signalType = value;

                // ValueType is derived from the new type together with the current Function.
                this.ValueType = this.signalType.CalculateValueType(this.Function);
                // Every accepted type replaces Value with a fresh instance, which drops any
                // constant set before. Set the type first, then the value.
                this.Value = new Value(this.ValueType);
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The new value as double or long.</value>
        public Value Value
        {
            get { return this.value; }

            internal set { this.value = value; }
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        /// <value>The type of the value.</value>
        public override VelmerixValueType ValueType { get; internal set; }
    }
}
