using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// Waking the logger by CAN traffic.
    /// </summary>
    public interface IWakeOnCan
    {
        /// <summary>
        /// CAN interfaces that wake the logger (bit 0 = port 1)
        /// </summary>
        uint CanWakeMask { get; set; }

        /// <summary>
        /// Minimum measuring time after waking up, in milliseconds
        /// </summary>
        uint MinMeasureTime { get; set; }

        /// <summary>
        /// Whether no message may be lost while waking up
        /// </summary>
        bool NoMessageLost { get; set; }

        /// <summary>
        /// Emergency timeout, in milliseconds
        /// </summary>
        uint EmergencyTimeout { get; set; }

        /// <summary>
        /// Trigger that starts the measurement
        /// </summary>
        ITrigger Trigger { get; set; }
    }
}
