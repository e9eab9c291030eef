namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the MDF output format.
    /// </summary>
    public class ChannelMdfOutput : AbstractChannelOutput
    {
        /// <summary>
        /// Initializes a new <see cref="ChannelMdfOutput"/> instance.
        /// </summary>
        public ChannelMdfOutput()
        {
            // Only the group comment starts empty. Author, Department, Project and Subject stay
            // null until set.
            MdfGroupComment = string.Empty;
        }

        /// <summary>
        /// Gets or sets the author name of the created mdf.
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// Gets or sets the department name of the created mdf.
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// Gets or sets the MDF group comment pattern.
        /// </summary>
        /// <remarks>
        /// The allowed wildcards are:
        /// <list type="bullet">
        /// <item><term>%D</term><description>date</description></item>
        /// <item><term>%M</term><description>measurment name</description></item>
        /// <item><term>%T</term><description>time</description></item>
        /// <item><term>%U</term><description>user</description></item>
        /// <item><term>%%</term><description>%</description></item>
        /// </list>
        /// </remarks>
        public string MdfGroupComment { get; set; }

        /// <summary>
        /// Gets or sets the project name of the created mdf.
        /// </summary>
        public string Project { get; set; }

        /// <summary>
        /// Gets or sets the subject name of the created mdf.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets the MDF Version.
        /// </summary>
        /// <returns>
        /// The version of the MDF that is used by the current <see cref="ChannelMdfOutput"/> instance.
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
