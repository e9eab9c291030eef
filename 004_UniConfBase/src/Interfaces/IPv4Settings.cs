/*
 * Stores one IPv4 configuration: an address, a mask, a gateway, two DNS servers and an addressing
 * mode. The mode field is the single source of truth; Dhcp, UseFallback and AutoIP are boolean
 * views that read it and rewrite it. The autoIPSupported flag keeps mode out of AutoIP whenever
 * the flag is false. The address setters silently ignore addresses of another family instead of
 * throwing. Set copies another instance field by field, or resets this one to defaults when given
 * null.
 */
using System.Net;
using System.Net.Sockets;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public sealed class IPv4Settings
    {
        /// <summary>
        /// DhcpFB is the mode UseFallback reports as true, and AutoIP is reachable only while
        /// autoIPSupported is true.
        /// </summary>
        public enum IPv4Modes
        {
            Static = 0,
            Dhcp,
            DhcpFB,
            AutoIP
        }
        public IPv4Settings() :
            this(false) { }

        /// <summary>
        /// Reset runs first, so mode starts as Static whatever autoIpSupp is. The flag is then
        /// stored directly, which needs no AutoIP demotion because mode is already Static.
        /// </summary>
        public IPv4Settings(bool autoIpSupp)
        {
            Reset();
            autoIPSupported = autoIpSupp;
        }

        private void Reset()
        {
            ipAddr = new IPAddress(new byte[] { 0, 0, 0, 0 });
            ipMask = new IPAddress(new byte[] { 0, 0, 0, 0 });
            defGW = new IPAddress(new byte[] { 0, 0, 0, 0 });
            dns1 = new IPAddress(new byte[] { 0, 0, 0, 0 });
            dns2 = new IPAddress(new byte[] { 0, 0, 0, 0 });
            mode = IPv4Modes.Static;
        }

        private IPAddress ipAddr;
        public IPAddress IpAddr
        {
            get => ipAddr;
            set
            {
                // Null and non-IPv4 values are dropped without error, so the previous address
                // stays. Unlike the other address setters, this one never stores null.
                if (value?.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipAddr = value;
                }
            }
        }

        private IPAddress ipMask;
        public IPAddress IpMask
        {
            get => ipMask;
            set
            {
                // Null is allowed here and clears the mask. An IPv6 address is ignored and the old
                // mask stays.
                if (value == null || value.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipMask = value;
                }
            }
        }

        private IPAddress defGW;
        public IPAddress DefGW
        {
            get => defGW;
            set
            {
                if (value == null || value.AddressFamily == AddressFamily.InterNetwork)
                {
                    defGW = value;
                }
            }
        }

        private IPAddress dns1;
        public IPAddress Dns1
        {
            get => dns1;
            set
            {
                // Same rule as the mask and gateway: null clears the value, and a non-IPv4 address
                // is ignored.
                if (value == null || value.AddressFamily == AddressFamily.InterNetwork)
                {
                    dns1 = value;
                }
            }
        }

        private IPAddress dns2;
        public IPAddress Dns2
        {
            get => dns2;
            set
            {
                if (value == null || value.AddressFamily == AddressFamily.InterNetwork)
                {
                    dns2 = value;
                }
            }
        }

        private IPv4Modes mode;
        public IPv4Modes Mode
        {
            get => mode;
            set
            {
                // An AutoIP request on an instance without auto-IP support is downgraded to Static
                // rather than rejected.
                if (!autoIPSupported && value == IPv4Modes.AutoIP)
                {
                    value = IPv4Modes.Static;
                }
                mode = value;
            }
        }

        public bool Dhcp
        {
            get => mode == IPv4Modes.Dhcp || mode == IPv4Modes.DhcpFB;
            set
            {
                // The early return keeps DhcpFB from being flattened to plain Dhcp when Dhcp is
                // set true again. Setting false from either DHCP mode gives Static. From AutoIP,
                // setting false is a no-op because Dhcp already reads false.
                if(Dhcp == value)
                {
                    return;
                }

                if (value)
                {
                    mode = IPv4Modes.Dhcp;
                }
                else
                {
                    mode = IPv4Modes.Static;
                }
            }
        }

        public bool UseFallback
        {
            get => mode == IPv4Modes.DhcpFB;
            set
            {
                if (UseFallback == value)
                {
                    return;
                }

                // Fallback can only be toggled while a DHCP mode is active. From Static or AutoIP,
                // setting it true changes nothing, so Dhcp must be set before UseFallback.
                if (mode == IPv4Modes.Dhcp && value)
                {
                    mode = IPv4Modes.DhcpFB;
                }
                else if (mode == IPv4Modes.DhcpFB && !value)
                {
                    mode = IPv4Modes.Dhcp;
                }
            }
        }

        public bool AutoIP
        {
            get => mode == IPv4Modes.AutoIP;
            set
            {
                // Masking with autoIPSupported turns a true request into false when auto-IP is
                // unsupported. Example: unsupported with mode Dhcp, AutoIP = true becomes false,
                // matches the current false and returns with no change. When mode is AutoIP,
                // setting false gives Static.
                value &= autoIPSupported;
                if (AutoIP == value)
                {
                    return;
                }

                mode = value ? IPv4Modes.AutoIP : IPv4Modes.Static;
            }
        }

        private bool autoIPSupported;
        public bool AutoIPSupported
        {
            get => autoIPSupported;
            set
            {
                autoIPSupported = value;
                // Withdrawing support demotes an active AutoIP mode to Static, so mode never
                // disagrees with the flag.
                if (!value && mode == IPv4Modes.AutoIP)
                {
                    mode = IPv4Modes.Static;
                }
            }
        }

        /// <summary>
        /// Only the addresses, Dhcp and UseFallback are copied. autoIPSupported keeps this
        /// instance's value, and an AutoIP mode on the source is not copied as such.
        /// </summary>
        public void Set(IPv4Settings src)
        {
            if (src == null)
            {
                Reset();
                return;
            }

            // Each address is rebuilt from its bytes, so the two instances share no IPAddress
            // objects. ipAddr needs no null check because it is only ever set by Reset or by a
            // setter that refuses null.
            ipAddr = new IPAddress(src.ipAddr.GetAddressBytes());
            ipMask = src.ipMask == null ? null : new IPAddress(src.ipMask.GetAddressBytes());
            defGW = src.defGW == null ? null : new IPAddress(src.defGW.GetAddressBytes());
            dns1 = src.dns1 == null ? null : new IPAddress(src.dns1.GetAddressBytes());
            dns2 = src.dns2 == null ? null : new IPAddress(src.dns2.GetAddressBytes());
            // Dhcp must come before UseFallback. The fallback setter acts only once a DHCP mode is
            // in place, so reversing the two would turn a DhcpFB source into plain Dhcp.
            Dhcp = src.Dhcp;
            UseFallback = src.UseFallback;
        }
    }
}
