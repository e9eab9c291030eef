// Stands in for the maker's AUTOSAR import library (DE.Velmerix.Library.AutosarImport.Data), which is not available here:
// the clusters (networks) of an ARXML file and the ECU instances (nodes) on them with the frames they send.
using System.Collections.Generic;

namespace DE.Velmerix.Library.AutosarImport.Data
{
    /// <summary>A communication cluster.</summary>
    public interface INetwork
    {
        string Name { get; }
        string Comment { get; }
        IList<INetworkNode> NetworkNodes { get; }
    }

    /// <summary>An ECU instance connected to a cluster.</summary>
    public interface INetworkNode
    {
        string Name { get; }
        string Comment { get; }

        /// <summary>The frames the ECU sends on the cluster.</summary>
        IList<IFrame> Frames { get; }
    }

    /// <summary>A CAN-CLUSTER.</summary>
    public sealed class CanNetwork : INetwork
    {
        public string Name { get; set; }
        public string Comment { get; set; }

        /// <summary>BAUDRATE [bit/s].</summary>
        public int Bitrate { get; set; }

        /// <summary>CAN-FD-BAUDRATE [bit/s], -1 if the cluster has none.</summary>
        public int BitrateFD { get; set; } = -1;

        public IList<INetworkNode> NetworkNodes { get; } = new List<INetworkNode>();
    }

    /// <summary>An ETHERNET-CLUSTER.</summary>
    public sealed class EthernetNetwork : INetwork
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public IList<INetworkNode> NetworkNodes { get; } = new List<INetworkNode>();
    }

    /// <summary>An ECU instance on a CAN cluster.</summary>
    public sealed class CanNode : INetworkNode
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public IList<IFrame> Frames { get; } = new List<IFrame>();
    }

    /// <summary>An ECU instance on an Ethernet cluster.</summary>
    public sealed class EthernetNode : INetworkNode
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public IList<IFrame> Frames { get; } = new List<IFrame>();
    }
}
