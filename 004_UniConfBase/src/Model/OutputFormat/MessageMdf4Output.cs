namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the MDF output format for message devices.
    /// </summary>
    public class MessageMdf4Output : AbstractMessageOutput
    {

        /// <summary>
        /// Gets or sets the level of MDF data compression.
        /// </summary>
        public int Compression { get; set; }

        /// <summary>
        /// Gets or sets the name of the author for an mdf file.
        /// </summary>
        /// <returns>
        /// The name of the author for the current mdf file.
        /// </returns>
        public string Author { get; set; }

        /// <summary>
        /// Gets or sets the name of the department for an mdf file.
        /// </summary>
        /// <returns>
        /// The name of the department for the current mdf file.
        /// </returns>
        public string Department { get; set; }

        /// <summary>
        /// Gets or sets the name of the project for an mdf file.
        /// </summary>
        /// <returns>
        /// The name of the project for the current mdf file.
        /// </returns>
        public string Project { get; set; }

        /// <summary>
        /// Gets or sets the name of the subject for an mdf file.
        /// </summary>
        /// <returns>
        /// The name of the subject for the current mdf file.
        /// </returns>
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets the MDF Version.
        /// </summary>
        /// <returns>
        /// The version of the MDF that is used by the current <see cref="MessageMdf4Output"/> instance.
        /// </returns>
        public int MdfVersion { get; set; } = 410;

        /// <summary>
        /// Initializes a new <see cref="MessageMdf4Output"/> instance.
        /// </summary>
        public MessageMdf4Output() { }
    }
}
