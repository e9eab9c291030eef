/*
 * Shared parsing for the Ethernet transport classes. Token 0 is the version and token 1 the port.
 * Keyword tokens then set the host address, IPv6 address, bus load, bit rate, packet alignment and
 * layer instance, and nested DAQ, PROTOCOL_LAYER, TIME_CORRELATION and DAQ_EVENT blocks fill a
 * lazily created Parameters. XcpOnTcp and XcpOnUdp derive from it without additions. Unlike
 * XcpOnCan, unknown keywords and unreadable values produce no report here; only unknown child
 * blocks do.
 */
using log4net;
using System;
using System.Globalization;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public abstract class XcpOnEthernet : TransportLayer
    {
        private const int MinTokenNumber = 2;
        private const int TokenPosVersion = 0;
        private const int TokenPosPort = 1;

        internal XcpOnEthernet()
        {
        }

        #region Properties

        /// <summary>
        /// Holds the value of HOST_NAME or ADDRESS, whichever appears last.
        /// </summary>
        public string Address
        {
            get; set;
        }

        public string IPv6Address
        {
            get;
            set;
        }

        public uint Port
        {
            get;
            set;
        }

        public uint Version
        {
            get;
            set;
        }

        /// <summary>
        /// These three are plain uint, so 0 can mean absent or unreadable.
        /// </summary>
        public uint MaxBusLoad { get;  set; }

        public uint MaxBitRate { get;  set; }

        public uint PacketAlignment { get;  set; }

        #endregion

        internal override void Parse(A2LNode node)
        {
            // Fewer than two tokens sets HasError and skips everything else, including the child
            // blocks.
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }

            var tokenList = node.Token;

            if (tokenList[TokenPosVersion].TryParse(out uint tokenValue))
            {
                Version = tokenValue;
            }

            if (tokenList[TokenPosPort].TryParse(out tokenValue))
            {
                Port = tokenValue;
            }

            // Reset before the scan, so an absent PACKET_ALIGNMENT keyword gives the same code as
            // PACKET_ALIGNMENT_8.
            PacketAlignment = 0;

            for (int i = 2; i < tokenList.Count; i++)
            {
                string tag = tokenList[i].Value;
                switch (tag)
                {
                    case "HOST_NAME":
                    case "ADDRESS":
                        i++;
                        Address = tokenList[i].Value;
                        break;

                    case "IPV6":
                        i++;
                        IPv6Address = tokenList[i].Value;
                        break;
                    case "MAX_BUS_LOAD":
                        i++;
                        // An unreadable value becomes 0 rather than keeping an earlier value, and
                        // no error is recorded.
                        MaxBusLoad = (uint)(tokenList[i].TryParse(out tokenValue) ? tokenValue : 0);
                        break;
                    case "MAX_BIT_RATE":
                        i++;
                        MaxBitRate = (uint)(tokenList[i].TryParse(out tokenValue) ? tokenValue : 0);
                        break;
                    case "PACKET_ALIGNMENT":
                        i++;
                        // The alignment names map to codes 0, 1 and 2 for 8, 16 and 32. Any other
                        // text leaves the current code unchanged.
                        switch (tokenList[i].Value)
                        {
                            case "PACKET_ALIGNMENT_8":
                                PacketAlignment = 0;
                                break;
                            case "PACKET_ALIGNMENT_16":
                                PacketAlignment = 1;
                                break;
                            case "PACKET_ALIGNMENT_32":
                                PacketAlignment = 2;
                                break;
                            default:
                                break;
                        }
                        break;
                    case TransportLayerInstance:
                        i++;
                        LayerInstance = tokenList[i].Value;
                        break;
                    // Unknown keywords are ignored silently and consume one token, so a stray
                    // value after one is read as the next keyword.
                    default:
                        break;
                }
            }

            foreach (var child in node.Elements)
            {
                switch (child.Type)
                {
                    case "DAQ":
                        // Parameters is created by the first of these blocks. A repeat replaces
                        // its slot, and a block that fails leaves the earlier value.
                        if (Parameters == null)
                        {
                            Parameters = new CommonParameters();
                        }

                        var daq = new XcpDaq();
                        daq.Parse(child);
                        if (!daq.HasError)
                        {
                            Parameters.Daq = daq;
                        }

                        break;

                    case "PROTOCOL_LAYER":
                        if (Parameters == null)
                        {
                            Parameters = new CommonParameters();
                        }

                        var protocol = new ProtocolLayer();
                        protocol.Parse(child);
                        if (!protocol.HasError)
                        {
                            Parameters.ProtocolLayer = protocol;
                        }

                        break;

                    case "TIME_CORRELATION":
                        if (Parameters == null)
                        {
                            Parameters = new CommonParameters();
                        }

                        var timeCorrelation = new TimeCorrelation();
                        timeCorrelation.Parse(child);
                        if (!timeCorrelation.HasError)
                        {
                            Parameters.TimeCorrelation = timeCorrelation;
                        }

                        break;

                    case "DAQ_EVENT":
                        if (Parameters == null)
                        {
                            Parameters = new CommonParameters();
                        }

                        var daqEvent = new XcpDaqEvent();
                        daqEvent.Parse(child);
                        if (!daqEvent.HasError)
                        {
                            Parameters.DaqEvent = daqEvent;
                        }

                        break;

                    // Unrecognised block types are recorded as parser errors at the child's line
                    // and file.
                    default:
                        string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorUnknownBlock, child.Type, "XCP_ON_CAN");
                        A2LError error = new A2LError(child.Line, child.File, message);
                        A2LParser.Instance.AddError(error);
                        break;
                }
            }
        }
    }
}
