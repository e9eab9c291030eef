namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the MDF output format for logging tools.
    /// </summary>
    public class LoggingMdfOutput : AbstractLoggingOutput
    {

        /// <summary>
        /// Initializes a new <see cref="LoggingMdfOutput"/> instance.
        /// </summary>
        public LoggingMdfOutput() { }

        /// <summary>
        /// Gets or sets the author name of the created mdf.
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// Gets or sets the department name of the created mdf.
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// Gets or sets the project name of the created mdf.
        /// </summary>
        public string Project { get; set; }

        /// <summary>
        /// Gets or sets the subject name of the created mdf.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets the MDF version.
        /// </summary>
        /// <returns>
        /// The version of the MDF that is used by the current <see cref="LoggingMdfOutput"/> instance.
        /// </returns>
        public int MdfVersion { get; set; } = 320;

        /// <summary>
        /// Gets or sets the level of MDF data compression.
        /// </summary>
        /// <returns>
        /// The MDF data compression.
        /// </returns>
        public int Compression { get; set; }
    }
}
