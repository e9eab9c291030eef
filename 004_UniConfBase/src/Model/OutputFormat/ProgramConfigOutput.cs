namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{
    /// <summary>
    /// Output written as the configFiles data type. The flags choose what is exported and whether
    /// it is compressed.
    /// </summary>
    public class ProgramConfigOutput : AbstractConfigOutput
    {
        /// <summary>
        /// Initializes a new <see cref="ProgramConfigOutput"/> instance.
        /// </summary>
        public ProgramConfigOutput() { }

        /// <summary>
        /// Gets or sets a value indicating if the outputs to configFiles should be compressed.
        /// </summary>
        public bool Compressed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the measurment setup is exported.
        /// </summary>
        public bool Measurement { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the transport layer setup is exported.
        /// </summary>
        public bool Transport { get; set; }
    }
}
