using System;
using System.Reflection;

using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Channel used for data acquisition
	/// </summary>
	/// <remarks>
	///		<para>
	///			The class <see cref="Channel"/> defines a data source signal used for data acquisition.
	///		</para>
	///		<para>
	///			A <see cref="ChannelGroup"/> contains a group of signals which are measured / recorded with the same
	///			<see cref="DE.Velmerix.UniConf.Base.Model.IMeasureDevice.Rate"/> and with a common
	///			<see cref="DE.Velmerix.UniConf.Base.Model.IMeasureDevice.CommunicationBuffer"/>.
	///		</para>
	/// </remarks>
	/// <seealso cref="AbstractChannel"/>
	/// <seealso cref="ChannelGroup"/>
	public class Channel : AbstractChannel
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="Channel"/> class which refers to an underlying
		///			<see cref="ISignal"/> instance
		/// </summary>
		/// <param name="signal">
		///		This refers to the signal which provides the phyical coding and which is used to make conversion
		///			between measured bytes and measurement values for this channel.
		///	<param>
		public Channel(ISignal signal) : this()
		{
			// this() has already run, so rate is 10000 here. A null signal is allowed, but then
			// ErrorValue and InitialValue cannot be assigned a value.
			this.signal = signal;

			if (signal != null)
			{
				// Registers this channel as a user of the signal; UsedBy is a set, so repeated
				// registration has no effect.
				signal.UsedBy.Add(this);
			}
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="Channel"/> class with default values
		/// </summary>
		internal Channel() : base()
		{
			this.rate = 10000;
		}

		/// <summary>
		///		Counter for checking communication errors
		/// </summary>
	    public uint ErrorCycles
	    {
	        get { return this.errorCycles; }
	        set { this.errorCycles = value; }
	    }

	    /// <summary>
	    ///		Gets/sets the error value which is displayed instead of a sample value if a communication error occurs
	    /// </summary>
	    /// <remarks>
	    ///		Note that by default the error value is undefined which means that the code for a communication error is displayed (e.g. memory address NOT ACCESSIBLE)
	    /// </remarks>
	    public Value ErrorValue
	    {
	        get
			{
				// Built lazily from the ValueType at first read and cached from then on.
				if (this.errorValue == null)
				{
					// Create an undefined value
					this.errorValue = new Value(ValueType);
					this.errorValue.CurrentValue = null;
				}
				return this.errorValue;
			}

	        set
			{
				// Null is always accepted and clears the stored value, so the next read builds a
				// new undefined one.
				if (value != null)
				{
                    // A non-null value needs a signal and must match the channel's base type, Min
                    // and Max exactly; otherwise the previous value stays.
                    if (this.signal == null)
                    {
                        throw new InvalidOperationException(Resources.InvalidOperationExceptionErrorValue);
                    }
                    else if ((value.ValueType.BaseType != this.ValueType.BaseType) || (value.ValueType.Min != ValueType.Min) || (value.ValueType.Max != ValueType.Max))
                    {
                        MethodBase mi = MethodInfo.GetCurrentMethod();
                        throw new ArgumentException(Resources.ArgumentExceptionValue, mi.Name);
                    }
                }

				this.errorValue = value;
			}
	    }

        /// <summary>
        ///		Gets/sets the initial value
        /// </summary>
        /// <remarks>
        ///		Note that the initial value is passed to a writer when the line is initialized.
        /// </remarks>
        public Value InitialValue
        {
            get
            {
                // The getter never returns null: a default is built from ValueType on first read,
                // and the setter rejects null.
                if (this.initialValue == null)
                {
                    this.initialValue = new Value(ValueType);
                }
                return this.initialValue;
            }

            set
            {
                // Checks run in order: null, missing signal, then base type, Min and Max against
                // the channel's ValueType.
                if (value == null)
                {
                    throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
                else if (this.signal == null)
                {
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionErrorValue);
                }
                else if ((value.ValueType.BaseType != this.ValueType.BaseType) || (value.ValueType.Min != ValueType.Min) || (value.ValueType.Max != ValueType.Max))
                {
                    MethodBase mi = MethodInfo.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, mi.Name);
                }
                else
                {
                    this.initialValue = value;
                }
            }
        }

        /// <summary>
        ///		Gets/sets the measurement rate
        /// </summary>
        /// <remarks>
        /// <para>
        ///		Note that the measurement rate is used to read the specified value periodically. Multiple instances
        ///			can be owned by the same <see cref="ChannelGroup"/>.
        ///	</para>
        /// </remarks>
        public override uint Rate
        {
            get
            {
                return this.rate;
            }

            set
            {
                this.rate = value;
            }
        }

        /// <summary>
        ///		Gets/sets the unique instance of the signal channel group
        /// </summary>
        /// <remarks>
        ///		Note that only a <see cref="ChannelGroup"/> or a null reference is accepted.
        /// </remarks>
        public override IGroup Group
        {
            get
            {
                return base.Group;
            }

            set
            {
                // ChannelGroup.AddSignal relies on this accepting a ChannelGroup; any other group
                // type throws UnexpectedTypeException.
                if (value == null || value is ChannelGroup)
                {
                    base.Group = value;
                }
                else
                {
                    throw new UnexpectedTypeException();
                }
            }
        }

        /// <summary>
        ///		Sample rate
        /// </summary>
        private uint rate;

        /// <summary>
        ///		Error value
        /// </summary>
        private Value errorValue;

        /// <summary>
        ///		Counter for checking communication errors
        /// </summary>
        private uint errorCycles;

        /// <summary>
        ///		Initial value of the associated signal
        /// </summary>
        private Value initialValue;
	}
}
