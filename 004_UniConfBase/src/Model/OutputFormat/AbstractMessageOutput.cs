namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the message output formats.
    /// </summary>
    public abstract class AbstractMessageOutput : AbstractOutputFormat
    {
        /// <summary>
        /// Shared by every message output, so all of them report the same data type.
        /// </summary>
        private static string dataType = "messageData";

        /// <summary>
        /// Initializes a new <see cref="AbstractMessageOutput"/> instance.
        /// </summary>
        protected AbstractMessageOutput()
        {
            // Starts empty rather than null.
            InterfaceCommentPattern = string.Empty;
        }

        public override string DataType
        {
            get
            {
                return dataType;
            }
        }

        /// <summary>
        /// Gets or sets a comment pattern for interfaces.
        /// </summary>
        public string InterfaceCommentPattern { get; set; }
    }
}
