/*
 * Adds nothing to XcpOnEthernet, so it parses and exposes exactly what the base does.
 */
using log4net;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public class XcpOnUdp : XcpOnEthernet
    {
        internal XcpOnUdp()
        {
        }
    }
}
