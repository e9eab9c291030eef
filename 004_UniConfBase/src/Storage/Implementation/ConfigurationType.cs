using System;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    /// <summary>
    /// Type of configuration
    /// </summary>
    [Flags]
    public enum ConfigurationType
    {
        /// <summary>
        /// No assignement
        /// </summary>
        None = 0, 
        /// <summary>
        /// File containing the Measurement configuration
        /// </summary>
        Measurement = 1,
        /// <summary>
        /// Transport configuration
        /// </summary>
        Transport = 2,
        /// <summary>
        /// Post processing configuration
        /// </summary>
        PostProcessing = 4,
        /// <summary>
        /// Firmware
        /// </summary>
        Firmware = 8,
        /// <summary>
        /// Meta configuration
        /// </summary>
        MetaInfoMeasurement = 16,
        /// <summary>
        /// License
        /// </summary>
        License = 32
    }
}
