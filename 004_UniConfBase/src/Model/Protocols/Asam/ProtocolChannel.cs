/*
 * Base channel for protocol signals that accepts only Measurement objects: both the signal
 * constructor and the Signal setter raise NotSupportedException for any other type. The setter
 * lets null through to clear the signal, while the constructor rejects null. List links the
 * channel to its DAQ list.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>The protocol base channel. This class is abstract base class for all protocols.</summary>
    public abstract class ProtocolChannel : Channel, IProtocolChannel
    {
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        protected ProtocolChannel(ISignal signal)
            : this()
        {
            // A null signal fails this cast as well, so the constructor rejects null too.
            Measurement measurement = signal as Measurement;
            if (measurement == null)
            {
                throw new NotSupportedException();
            }

            // Writes the inherited storage directly, so the Signal override of this class or of a
            // subclass is not run by this constructor.
            base.Signal = measurement;
        }

        /// <summary>Initializes a new instance of the <see cref="ProtocolChannel"/> class.</summary>
        protected ProtocolChannel()
        {
        }

#pragma warning disable 1591
        public DaqList List { get; set; }

        /// <summary>
        /// Null is allowed and clears the signal; any non-null value must be a Measurement.
        /// </summary>
        public override ISignal Signal
        {
            get
            {
                return base.Signal;
            }

            set
            {
                if (value != null)
                {
                    if (!(value is Measurement))
                    {
                        throw new NotSupportedException();
                    }
                }

                base.Signal = value;
            }
        }

#pragma warning restore 1591
    }
}
