using DE.Velmerix.UniConf.Base.Basics;
using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the text output format.
    /// </summary>
    public class ChannelTextOutput : AbstractChannelOutput
    {
        /// <summary>
        /// Initializes a new <see cref="ChannelTextOutput"/> instance.
        /// </summary>
        public ChannelTextOutput()
        {
            // A clone is writable and independent of the thread's culture. It can be adjusted
            // without affecting the current thread, and it keeps the culture current at
            // construction.
            Locale = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        }

        /// <summary>
        /// Gets or sets a value indicating if channel data will be recorded.
        /// </summary>
        /// <returns>
        /// <c>true</c> if channel data will be recorded; otherwise <c>false</c>.
        /// </returns>
        public bool ChannelData { get; set; }

        /// <summary>
        /// Gets or sets the separator for the columns.
        /// </summary>
        public string ColumnSeparator { get; set; }

        /// <summary>
        /// Gets or sets the error value for the physical missings.
        /// </summary>
        /// <returns>
        /// The value or an empty <see cref="string"/> if no error value is used.
        /// </returns>
        public string ErrorValue { get; set; }

        /// <summary>
        /// Gets or sets the locale for fmt_txt.
        /// </summary>
        public CultureInfo Locale { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if physical missing values shall be replaced
        /// by the error value.
        /// </summary>
        /// <returns>
        /// <c>true</c> if physical missing values are replaced by the error value;
        /// otherwise <c>false</c>.
        /// </returns>
        public bool ReplaceMissings { get; set; }
    }
}
