/*
 * XCP channel that accepts either an XcpVariable or an IndexedMeasurement wrapping one. The
 * constructor and the Signal setter both route through SetSignal, which unwraps the signal and
 * raises NotSupportedException for anything else. It then stores the value through the base
 * setter, which also requires a Measurement. Raster records the acquisition raster chosen for the
 * channel.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>The XCP channel.</summary>
    public class XcpChannel : ProtocolChannel, IXcpChannel
    {
        /// <summary>Initializes a new instance of the <see cref="XcpChannel"/> class.</summary>
        /// <param name="signal">The signal.</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        public XcpChannel(ISignal signal)
            : base(signal)
        {
            // The base constructor has already demanded a Measurement; SetSignal then also demands
            // an XCP variable, so a signal must pass both checks.
            this.SetSignal(signal);
        }

        /// <summary>
        /// Leaves Signal unset for code in this assembly that fills it later.
        /// </summary>
        internal XcpChannel()
        {
        }

        /// <summary>Gets or sets the raster.</summary>
        /// <value>The raster.</value>
        public Raster Raster { get; set; }

#pragma warning disable 1591
        public override ISignal Signal
        {
            get
            {
                return base.Signal;
            }

            set
            {
                this.SetSignal(value);
            }
        }
#pragma warning restore 1591

        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        protected void SetSignal(ISignal signal)
        {
            // An IndexedMeasurement is judged by the signal it wraps; for example, one wrapping an
            // XcpVariable passes, and one wrapping any other signal throws.
            IndexedMeasurement measurement = signal as IndexedMeasurement;
            XcpVariable xcpVariable;
            if (measurement != null)
            {
                xcpVariable = measurement.Signal as XcpVariable;
            }
            else
            {
                xcpVariable = signal as XcpVariable;
            }

            // Null skips the check and clears the signal.
            if (signal != null && xcpVariable == null)
            {
                throw new NotSupportedException();
            }

            // This goes through the ProtocolChannel setter, which throws NotSupportedException
            // again if the value is not a Measurement.
            base.Signal = signal;
        }
    }
}
