using System;

namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{

    /// <summary>
    /// Represents the parent class of <see cref="ProgramConfigOutput"/> that provides the common
    /// attributes that are shared between different configurations.
    /// </summary>
    public abstract class AbstractConfigOutput : AbstractOutputFormat
    {
        /// <summary>
        /// Every configuration output reports this data type.
        /// </summary>
        private const String ConfigFiles = "configFiles";

        protected AbstractConfigOutput() { }

        /// <summary>
        /// Sealed in meaning only; subclasses may still override it.
        /// </summary>
        public override string DataType {
            get {
                return ConfigFiles;
            }
        }
    }
}
