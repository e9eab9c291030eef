using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    /// <summary>
    /// Protection strength of Logger-Interfaces (ENET and WLAN)
    /// </summary>
    public enum eProtectionStrength
    {
        /// <summary>
        /// No protection
        /// </summary>
        None = 0,
        /// <summary>
        /// Low grade
        /// </summary>
        Low = 1,
        /// <summary>
        /// Medium grade
        /// </summary>
        Medium = 2,
        /// <summary>
        /// High grade
        /// </summary>
        High = 3   
    };

    /// <summary>
    /// Interface to show security settings of a Logger
    /// </summary>
    public interface ISecureDevice
    {
        /// <summary>
        /// Device is protected
        /// </summary>
        bool IsProtected { get; set; }

        /// <summary>
        /// Password of Device
        /// </summary>
        MappedString DevicePassword { get; set; }

        /// <summary>
        /// Strength of Protection
        /// </summary>
        eProtectionStrength Strength { get; set; }
    }
}
