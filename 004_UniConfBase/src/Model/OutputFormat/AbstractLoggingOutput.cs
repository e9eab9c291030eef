using System;

namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{
    /// <summary>
    /// Represents the abstract class for the output format of logging devices.
    /// </summary>
    public abstract class AbstractLoggingOutput : AbstractOutputFormat
    {
        /// <summary>
        /// All logging outputs share this data type.
        /// </summary>
        private const String LoggingData = "logData";

        protected AbstractLoggingOutput() { }

        public override string DataType {
            get {
                return LoggingData;
            }
        }
    }
}
