/*
 * Event-channel variant of the protocol channel. It accepts only Measurement signals: the signal
 * constructor and the Signal setter raise NotSupportedException for other types. The setter allows
 * null to clear the signal, while the constructor also rejects null. List holds the DAQ list this
 * channel belongs to.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>The protocol various channel.</summary>
    public class ProtocolEvChannel : EvChannel, IProtocolChannel
    {
        #region Constructors and Destructors

        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        protected ProtocolEvChannel(ISignal signal)
            : this()
        {
            // Null fails the cast too, so a channel built with this constructor always starts with
            // a Measurement.
            Measurement measurement = signal as Measurement;
            if (measurement == null)
            {
                throw new NotSupportedException();
            }

            // Assigning through base skips this class's Signal override, so the check above is the
            // only one the constructor applies.
            base.Signal = measurement;
        }

        protected ProtocolEvChannel()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// DAQ list this channel is assigned to; it is a plain property with no link kept back from
        /// the list.
        /// </summary>
        public DaqList List { get; set; }

        /// <summary>Gets or sets the signal.</summary>
        /// <value>The signal.</value>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        public override ISignal Signal
        {
            get
            {
                return base.Signal;
            }

            set
            {
                // Null passes to clear the signal; a non-Measurement throws before anything is
                // stored.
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

        #endregion
    }
}
