using System;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Represents a signal that is derived from other signals.
    /// </summary>
    public class VirtualSignal : AbstractSignal
    {
        private IArithExpression signalDefinition;

        private SignalType signalType;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualSignal"/> class.
        /// </summary>
        public VirtualSignal()
        {
            // Defaults to an unsigned type, so SignalType has a value before anything is assigned.
            this.signalType = new SignalType(SignalBaseType.Unsigned);
        }

        /// <summary>
        /// Gets or sets the signal definition.
        /// </summary>
        /// <value>The signal definition.</value>
        /// <exception cref="ArgumentNullException">
        /// <para>Value is null.</para>
        /// </exception>
        public IArithExpression Definition
        {
            get
            {
                return this.signalDefinition;
            }

            set
            {
                // Definition starts null. Once set it can be replaced but never cleared.
                if (value != null)
                {
                    this.signalDefinition = value;
                }
                else
                {
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the signal.
        /// </summary>
        /// <value>The type of the signal.</value>
        public override SignalType SignalType
        {
            get { return this.signalType; }
            // Unlike Definition, this setter stores any value without a check, including null.
            set { this.signalType = value; }
        }
    }
}
