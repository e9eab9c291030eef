/*
 * Concrete XcpOnEthernet with no additions; all parsing and properties are inherited.
 */
using log4net;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public class XcpOnTcp : XcpOnEthernet
    {
        internal XcpOnTcp()
        {
        }
    }
}
