namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the channel output formats.
    /// </summary>
    public abstract class AbstractChannelOutput : AbstractOutputFormat
    {
        /// <summary>
        /// Shared by every channel output, so all of them report the same data type.
        /// </summary>
        private static string dataType = "channelData";

        /// <summary>
        /// Initializes a new <see cref="AbstractChannelOutput"/> instance.
        /// </summary>
        protected AbstractChannelOutput()
        {
            // Starts empty rather than null.
            ChannelCommentPattern = string.Empty;
        }

        /// <summary>
        /// Gets or sets a comment pattern for channels.
        /// </summary>
        public string ChannelCommentPattern { get; set; }

        public override string DataType
        {
            get
            {
                return dataType;
            }
        }
    }
}
