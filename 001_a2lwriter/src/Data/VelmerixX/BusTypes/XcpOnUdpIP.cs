/*
 * Bus type marker for XCP over UDP/IP, identified by its BUS_XCPONUDPIP keyword.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.BusTypes
{
    public class XcpOnUdpIP : BusType
    {
        internal const string A2lName = "BUS_XCPONUDPIP";

        internal XcpOnUdpIP()
        {
        }
    }
}
