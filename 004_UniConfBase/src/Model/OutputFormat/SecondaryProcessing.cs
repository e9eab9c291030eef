/*
 * Holds the settings of a secondary processing step as plain properties backed by fields. It has
 * no validation and no links between fields.
 */
namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{
    /// <summary>
    /// Represents the configuration of the secondary processing.
    /// </summary>
    public class SecondaryProcessing : ISecondaryProcessing
    {
        private bool visible;
        private string cmdLine;
        private string comment;
        private string workDir;
        /// <summary>
        /// Stays at zero until set, and visible stays false, because the constructor only
        /// initialises the strings.
        /// </summary>
        private uint waitTime;

        /// <summary>
        /// Initializes a new <see cref="SecondaryProcessing"/> instance.
        /// </summary>
        public SecondaryProcessing()
        {
            // The three strings start empty rather than null. The setters accept any value,
            // including null, so readers cannot count on non-null text after an assignment.
            cmdLine = string.Empty;
            comment = string.Empty;
            workDir = string.Empty;
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        public string CmdLine
        {
            get
            {
                return cmdLine;
            }
            set
            {
                cmdLine = value;
            }
        }

        public string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                comment = value;
            }
        }

        public string WorkDir
        {
            get
            {
                return workDir;
            }
            set
            {
                workDir = value;
            }
        }

        public uint WaitTime
        {
            get
            {
                return waitTime;
            }
            set
            {
                waitTime = value;
            }
        }
    }
}
