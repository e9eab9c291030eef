/*
 * Holds the base address of a server-side address range, limited to 10.x.x.x or to 172.x.x.x where
 * the second byte is 16 to 31. The stored address always has its last two bytes zeroed and its
 * second byte masked according to SingleClient, so the order in which the two properties are set
 * changes the result.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class IPv4SrvSettings
    {
        public IPv4SrvSettings() { Reset(); }
        private void Reset()
        {
            singleClient = true;
            baseAddr = new IPAddress(new byte[] { 10, 0, 0, 0 });
        }

        private bool singleClient;
        public bool SingleClient
        {
            get => singleClient;
            set
            {
                if (!value && baseAddr != null)
                {
                    byte[] addr = baseAddr.GetAddressBytes();
                    addr[1] &= 0xF7;
                    baseAddr = new IPAddress(addr);
                }
                singleClient = value;
            }
        }

        private IPAddress baseAddr;
        public IPAddress BaseAddr
        {
            get => baseAddr ?? new IPAddress(new byte[] { 0, 0, 0, 0 });
            set
            {
                if (value?.AddressFamily == AddressFamily.InterNetwork)
                {
                    byte[] addr = value.GetAddressBytes();
                    if (addr[0] != 10 && (addr[0] != 172 || ((addr[1] & 0xF0) != 0x10)))
                    {
                        throw new InvalidDataException("Must be class A or Class B private network.");
                    }

                    addr[1] &= (byte)(singleClient ? 0xF8 : 0xF0);
                    addr[2] = 0;
                    addr[3] = 0;
                    baseAddr = new IPAddress(addr);
                }
                else
                {
                    throw new InvalidDataException("Wrong address family.");
                }
            }
        }

        public void Set(IPv4SrvSettings src)
        {
            if (src == null)
            {
                Reset();
                return;
            }

            singleClient = src.singleClient;
            // Copies the fields directly, so the private-range check and the masking in the
            // setters are not applied.
            baseAddr = new IPAddress(src.baseAddr.GetAddressBytes());
        }
    }
}
