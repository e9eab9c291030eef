using System.Net;
using System.Net.Sockets;

namespace DE.Velmerix.UniConf.Base.Helpers
{
    /// <summary>
    /// add some flexible functions related to IP stuff
    /// </summary>
    public static class IpUtils
    {
        /// <summary>
        /// get 4 bytes from an IPv4 string
        /// </summary>
        public static byte[] GetBytesFromIpv4(string ipv4)
        {
            IPAddress address;
            if (IPAddress.TryParse(ipv4, out address))
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    return address.GetAddressBytes();
                }
            }

            // failure, or if no IPv4  provided
            return new byte[] { 0, 0, 0, 0 };
        }
    }
}
