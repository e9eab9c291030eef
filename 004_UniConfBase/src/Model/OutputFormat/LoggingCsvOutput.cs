using System;
using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{
    /// <summary>
    /// Represents the configuration of the CSV output format.
    /// </summary>
    public class LoggingCsvOutput : AbstractLoggingOutput
    {
        /// <summary>
        /// Initializes a new <see cref="LoggingCsvOutput"/> instance.
        /// </summary>
        public LoggingCsvOutput() { }

        /// <summary>
        /// Gets or sets the column separator.
        /// </summary>
        public String ColumnSeparator { get; set; }

        /// <summary>
        /// Gets or sets the locale for fmt_txt.
        /// </summary>
        public CultureInfo Locale { get; set; }
    }
}
