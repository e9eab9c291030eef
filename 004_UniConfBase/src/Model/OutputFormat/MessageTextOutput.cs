using System;

namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the text output format.
    /// </summary>
    public class MessageTextOutput : AbstractMessageOutput
    {
        /// <summary>
        /// Initializes a new <see cref="MessageTextOutput"/> instance.
        /// </summary>
        public MessageTextOutput() { }

        /// <summary>
        /// Gets or sets a value indicating if the time stamps are recorded as
        /// as absolute or as relative to the start of measurement.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the time stamps are recorded as absolute; otherwise
        /// <c>false</c> if the time stamps are relative.
        /// </returns>
        public Boolean AbsoluteTime { get; set; }

        /// <summary>
        /// Gets or sets the a value indicating if physical channel data will be recorded
        /// in decimal or hexadecimal format.
        /// </summary>
        /// <returns>
        /// <c>true</c> if channel data will be recorded in decimal format; otherwise
        /// <c>false</c> (channel data will be recorded in hexadecimal format).
        /// </returns>
        public Boolean DecimalOutput { get; set; }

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
        /// Gets or sets a value indicating if the pcan-view compatible recording should
        /// be done instead of the J1939 specific one.
        /// </summary>
        /// <returns>
        /// <c>true</c> if no J1939 specific recording should be done; otherwise <c>false</c>.
        /// </returns>
        public bool NoJ1939Format { get; set; }
    }
}
