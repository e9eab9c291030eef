using System;

namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the configuration of the Lauterbach TRACE32 Memory Read Tool.
    /// </summary>
    public class BlockReadOutput : AbstractOutputFormat
    {
        /// <summary>
        /// Data type reported by this output format.
        /// </summary>
        private const string DataTypeDefine = "sshotData";
        private const uint MaxDescriptionSize = 18;
        private const uint MaxModuleNameSize = 10;
        private const uint MaxVersionSize = 1;
        private const uint MaxRevisionSize = 1;

        /// <summary>
        /// Initializes a new <see cref="BlockReadOutput"/> instance.
        /// </summary>
        public BlockReadOutput(){}

        public override string DataType {
            get {
                return DataTypeDefine;
            }
        }

        /// <summary>
        /// Unlike the message and channel outputs, these strings get no default in the constructor,
        /// so they stay null until set.
        /// </summary>
        public string Description { get; set; }

        public string ModuleName { get; set; }

        public string Revision { get; set; }

        public bool SaveIncomplete { get; set; }

        public string Version { get; set; }
    }
}
