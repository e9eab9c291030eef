// Stands in for the maker's AUTOSAR import library (DE.Velmerix.Library.AutosarImport.Data), which is not available here:
// an I-PDU placed in a frame or in a container PDU.
using System.Collections.Generic;

namespace DE.Velmerix.Library.AutosarImport.Data
{
    /// <summary>How a PDU is framed where it is placed.</summary>
    public enum EPduHeaderType
    {
        /// <summary>Placed directly in a CAN frame.</summary>
        StandardCAN,

        /// <summary>No header (a container of HEADER-TYPE NO-HEADER, or a socket connection without HEADER-ID).</summary>
        NoHeader,

        /// <summary>4 byte header: 1 byte id, 3 byte length (container HEADER-TYPE SHORT-HEADER).</summary>
        ShortHeader,

        /// <summary>8 byte header: 4 byte id, 4 byte length (container HEADER-TYPE LONG-HEADER, socket connection HEADER-ID).</summary>
        LongHeader,
    }

    /// <summary>The kind of PDU.</summary>
    public enum EPduType
    {
        /// <summary>I-SIGNAL-I-PDU (or any other PDU with signals mapped directly).</summary>
        Simple,

        /// <summary>CONTAINER-I-PDU.</summary>
        Container,

        /// <summary>MULTIPLEXED-I-PDU with a dynamic part only.</summary>
        Multiplexed_Dynamic,

        /// <summary>MULTIPLEXED-I-PDU with a static part as well.</summary>
        Multiplexed_Static,
    }

    public sealed class Pdu : IContainer
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public EPduHeaderType PduHeaderType { get; set; }
        public EPduType PduType { get; set; }

        /// <summary>Id in the PDU header (0 without header).</summary>
        public uint HeaderId { get; set; }

        /// <summary>Byte offset in the frame or container; -1 where the position is given by headers.</summary>
        public int Offset { get; set; }

        /// <summary>LENGTH of the PDU [bytes].</summary>
        public uint Bytecount { get; set; }

        /// <summary>True for the payload of a SECURED-I-PDU.</summary>
        public bool Secured { get; set; }

        /// <summary>Static part of a multiplexed PDU, or the signals of a simple one.</summary>
        public IList<MappedSignal> MappedSignals { get; } = new List<MappedSignal>();

        /// <summary>The PDUs of a container PDU.</summary>
        public IList<MappedContainer> MappedContainers { get; } = new List<MappedContainer>();

        /// <summary>The selector field of a multiplexed PDU.</summary>
        public IList<MappedSignal> MultiplexorSignals { get; } = new List<MappedSignal>();

        /// <summary>The signals of the dynamic part alternatives of a multiplexed PDU.</summary>
        public IList<MultiplexedSignal> MultiplexedSignals { get; } = new List<MultiplexedSignal>();
    }
}
