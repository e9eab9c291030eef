using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// Adjustment of the logger's real time clock from a time source.
    /// </summary>
    public interface IRtcUpdate
    {
        /// <summary>
        /// Kind of time source (0..3; 1 = NTP, 3 = CAN message)
        /// </summary>
        uint TimeSourceType { get; set; }

        /// <summary>
        /// Maximum drift of the real time clock
        /// </summary>
        uint RtcMaxDrift { get; set; }

        /// <summary>
        /// Maximum drift of the system time
        /// </summary>
        uint SystemMaxDrift { get; set; }

        /// <summary>
        /// Special time format (0 = none)
        /// </summary>
        uint TimeFormat { get; set; }

        /// <summary>
        /// Unit of the time in the message
        /// </summary>
        uint TimeUnit { get; set; }

        /// <summary>
        /// Flags
        /// </summary>
        uint Flags { get; set; }

        /// <summary>
        /// Identifier of the message holding the time
        /// </summary>
        uint MsgIdentifier { get; set; }

        /// <summary>
        /// Interface receiving the message holding the time
        /// </summary>
        LoggerInterface MsgInterface { get; set; }

        /// <summary>
        /// Whether the time in the message is big endian
        /// </summary>
        bool IsMotorola { get; set; }

        /// <summary>
        /// Bit position of the time in the message
        /// </summary>
        uint StartOffset { get; set; }

        /// <summary>
        /// Name of the NTP server
        /// </summary>
        string NtpName { get; set; }

        /// <summary>
        /// Trigger of the adjustment
        /// </summary>
        ITrigger Trigger { get; set; }
    }
}
