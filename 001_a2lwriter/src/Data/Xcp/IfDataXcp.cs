/*
 * Parses one XCP IF_DATA block into a version, a set of common parameters and a list of transport
 * layers. Each child element is first matched against the four common block types and parsed into
 * its own object. Any other child is handed to the TransportLayer factory, which the constructor
 * first primes with the CAN, UDP and TCP keywords. Objects whose Parse set HasError are dropped,
 * so a bad sub-block leaves its slot null or absent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using DE.Velmerix.Parser.A2L.Data;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// Holds all xcp data known from ONE IF_DATA block: ".. xcp_on_can.. .. xcp_on_udp.. " etc. Note XCPplus is treated as XCP for compatibility.
    /// </summary>
    public class IfDataXcp : IfData
    {
        /// <summary>
        /// These two keywords identify the block, and XCPplus is handled the same way as XCP.
        /// </summary>
        internal const string KeyWordXcp = "XCP";
        internal const string KeyWordXcpPlus = "XCPplus";

        private const uint XcpVersion0100 = 0x0100;
        private const uint XcpVersion0200 = 0x0200;

        #region constructor
        /// <summary>
        /// The constructor registers the transport-layer keywords through TransportLayer.Add, so
        /// CreateAndParse can map an element type to its class before Parse runs.
        /// </summary>
        internal IfDataXcp()
        {
            TransportLayers = new Collection<TransportLayer>();
            TransportLayer.Add("XCP_ON_CAN", typeof(XcpOnCan));
            TransportLayer.Add("XCP_ON_UDP_IP", typeof(XcpOnUdp));
            TransportLayer.Add("XCP_ON_TCP_IP", typeof(XcpOnTcp));
        }
        #endregion

        #region internal methods
        internal override void Parse(A2LNode node)
        {
            // The version is the second token; the first is not read here.
            if (node.Token.Count >= 2)
            {
                // If the version token cannot be read, Version keeps its current value, which is 0
                // for a new object.
                if (node.Token[1].TryParseNoErr(out uint version))
                    Version = version;
            }
            else
            {
                // A block without a version token is taken as XCP 1.0 (0x0100).
                Version = XcpVersion0100;
            }
            // A fresh CommonParameters is made on each Parse, so results from an earlier call are
            // discarded.
            CommonParameters = new CommonParameters();
            foreach (A2LNode element in node.Elements)
            {
                if (element.Type == "PROTOCOL_LAYER")
                {
                    ProtocolLayer protLay = new ProtocolLayer();
                    protLay.Parse(element);
                    // When a common block occurs more than once, the last one without errors wins;
                    // a failed copy leaves the earlier value in place.
                    if(!protLay.HasError)
                        CommonParameters.ProtocolLayer = protLay;
                    continue;
                }
                if (element.Type == "TIME_CORRELATION")
                {
                    TimeCorrelation timeCorr = new TimeCorrelation();
                    timeCorr.Parse(element);
                    if(!timeCorr.HasError)
                        CommonParameters.TimeCorrelation = timeCorr;
                    continue;
                }
                if (element.Type == "DAQ")
                {
                    XcpDaq daq = new XcpDaq();
                    daq.Parse(element);
                    if(!daq.HasError)
                        CommonParameters.Daq = daq;
                    continue;
                }
                if (element.Type == "DAQ_EVENT")
                {
                    XcpDaqEvent daqEv = new XcpDaqEvent();
                    daqEv.Parse(element);
                    if (!daqEv.HasError)
                        CommonParameters.DaqEvent = daqEv;
                    continue;
                }

                // Anything that is not a common block is treated as a transport layer. A null
                // result or one with HasError set is not added.
                TransportLayer transLay = TransportLayer.CreateAndParse(element);
                if (transLay != null && !transLay.HasError)
                    TransportLayers.Add(transLay);
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// <para>Common parameters which must be specified just once for the XCP protocol.</para>
        /// <para>PROTOCOL_LAYER, DAQ, TIME_CORRELATION are optional keywords.</para>
        /// </summary>
        public CommonParameters CommonParameters { get; set; }

        /// <summary>
        /// <para>Collection of Transport Layers for this XCP protocol.</para>
        /// </summary>
        public Collection<TransportLayer> TransportLayers { get; internal set; }

        /// <summary>
        /// XCP version value from current if_data block.
        /// </summary>
        public uint Version { get; set; }
        #endregion
    }
}
