using System;

namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the ASC output format.
    /// </summary>
    public class LoggingAscOutput : AbstractLoggingOutput
    {
        /// <summary>
        /// Initializes a new <see cref="LoggingAscOutput"/> instance.
        /// </summary>
        public LoggingAscOutput() { }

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
        /// Gets or sets a value indicating if physical channel data will be recorded in decimal
        /// or hexadecimal format.
        /// </summary>
        /// <returns>
        /// <c>true</c> if physical channel data will be recorded in decimal format;
        /// otherwise <c>false</c> (the physical channel data will be recorded in hexadecimal format).
        /// </returns>
        public Boolean DecimalOutput { get; set; }
    }
}
