// Stands in for the maker's AUTOSAR import library (DE.Velmerix.Library.AutosarImport.Data), which is not available here:
// frames and the PDUs and signals they carry.
using System.Collections.Generic;

namespace DE.Velmerix.Library.AutosarImport.Data
{
    /// <summary>A frame or PDU that carries signals and further PDUs.</summary>
    public interface IContainer
    {
        string Name { get; }
        string Comment { get; }
        IList<MappedSignal> MappedSignals { get; }
        IList<MappedContainer> MappedContainers { get; }
    }

    /// <summary>A PDU placed in a frame or in a container PDU.</summary>
    public sealed class MappedContainer
    {
        public IContainer Container { get; set; }
    }

    /// <summary>A frame sent on a cluster.</summary>
    public interface IFrame : IContainer
    {
    }

    /// <summary>A CAN-FRAME as triggered on a CAN cluster.</summary>
    public sealed class CanFrame : IFrame
    {
        public string Name { get; set; }
        public string Comment { get; set; }

        /// <summary>IDENTIFIER of the frame triggering; bit 31 is set for an extended (29 bit) identifier.</summary>
        public uint ID { get; set; }

        public IList<MappedSignal> MappedSignals { get; } = new List<MappedSignal>();
        public IList<MappedContainer> MappedContainers { get; } = new List<MappedContainer>();
    }

    /// <summary>A frame on an Ethernet cluster with the socket addresses its PDUs are sent from and to.</summary>
    public sealed class EthernetFrame : IFrame
    {
        public string Name { get; set; }
        public string Comment { get; set; }

        /// <summary>The server ports of the socket connection bundles that carry the frame's PDUs.</summary>
        public IList<SocketEndpoint> OrigEndpoints { get; } = new List<SocketEndpoint>();

        /// <summary>The client ports of the socket connections that carry the frame's PDUs.</summary>
        public IList<SocketEndpoint> TargEndpoints { get; } = new List<SocketEndpoint>();

        public IList<MappedSignal> MappedSignals { get; } = new List<MappedSignal>();
        public IList<MappedContainer> MappedContainers { get; } = new List<MappedContainer>();
    }

    /// <summary>Transport protocol of a socket address (TP-CONFIGURATION).</summary>
    public enum ETransportProtocol
    {
        Unknown,
        Tcp,
        Udp,
    }

    /// <summary>A SOCKET-ADDRESS: IPv4 address of its network endpoint, port and transport protocol of its application endpoint.</summary>
    public sealed class SocketEndpoint
    {
        public string IpAddr { get; set; }
        public ETransportProtocol IpProtocol { get; set; }
        public uint Port { get; set; }
    }
}
