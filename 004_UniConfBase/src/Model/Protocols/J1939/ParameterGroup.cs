using System.Collections.ObjectModel;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.J1939
{
    /// <summary>
    /// J1939 parameter group: a CAN message with an extended identifier whose bits 8..25 carry the PGN
    /// and whose signals are the parameters (SPNs) of the group.
    /// </summary>
    public class ParameterGroup : CanMessage
    {
        public ParameterGroup()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the length of the group in bytes (above 8 bytes, or 64 on CAN FD, it is sent by transport protocol).
        /// </summary>
        public uint Length { get; set; }

        /// <summary>
        /// Gets the parameter group number taken from the CAN identifier. In PDU1 format
        /// (PDU format below 0xF0) the PDU specific byte is the destination address and no part of the PGN.
        /// </summary>
        public uint Pgn
        {
            get
            {
                // Example: MessageId 0x18FEF1F9 gives 0xFEF1. The PDU format 0xFE is 0xF0 or
                // above, so the PGN stays 0xFEF1.
                uint pgn = (this.MessageId >> 8) & 0x3FFFFu;
                if ((pgn & 0xFF00u) < 0xF000u)
                {
                    // PDU1 drops the destination byte. Example: MessageId 0x18EA21F9 gives 0xEA21;
                    // the format 0xEA is below 0xF0, so the PGN becomes 0xEA00.
                    pgn &= 0x3FF00u;
                }

                return pgn;
            }
        }

        /// <summary>
        /// Gets or sets whether the group can be requested.
        /// </summary>
        public bool Requestable { get; set; }

        /// <summary>
        /// Gets or sets how the group is sent.
        /// </summary>
        public SignalSendType SendType { get; set; }

        /// <summary>
        /// Gets or sets the cycle time.
        /// </summary>
        public uint CycleTime { get; set; }

        /// <summary>
        /// Gets the parameters of this group.
        /// </summary>
        public ReadOnlyCollection<ISignal> Parameters
        {
            // Parameters is the group's Signals under another name, not a separate list.
            get { return this.Signals; }
        }
    }
}
