namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the PEAK output format.
    /// </summary>
    public class MessagePeakOutput : AbstractMessageOutput
    {
        /// <summary>
        /// Initializes a new <see cref="MessagePeakOutput"/> instance.
        /// </summary>
        public MessagePeakOutput() { }

        /// <summary>
        /// Gets or sets a value indicating if long messages should be converted to
        /// short messages.
        /// </summary>
        /// <returns>
        /// <c>true</c> if long messages are converted to short messages; otherwise
        /// <c>false</c> if no conversion is done.
        /// </returns>
        public bool NoLongMessages { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the PCAN-View compatible recording should
        /// be done instead of the J1939 specific one.
        /// </summary>
        /// <returns>
        /// <c>true</c> if no J1939 specific recording should be done; otherwise <c>false</c>.
        /// </returns>
        public bool NoJ1939Format { get; set; }
    }
}
