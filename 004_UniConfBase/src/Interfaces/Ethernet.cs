/*
 * Ethernet settings in which IPv4 use is expressed by whether an IPv4Settings object exists.
 * Setting UseIPv4 to true creates settings with auto-IP support, and setting it false discards
 * them.
 */
using System.Net.NetworkInformation;

namespace DE.Velmerix.UniConf.Base.Interfaces
{  
    /// <summary>
    ///     Ethernet interface.
    /// </summary>
    public class Ethernet : AbstractInterface
    {
        public bool Active { get; set; }
        public ushort VlanTag { get; set; }
        public PhysicalAddress CustomMAC { get; set; }
        public uint? CustomMTU { get; set; }

        public bool UseIPv4 
        {
            get => IPv4 != null;
            set
            {
                // The early return keeps existing IPv4 settings from being replaced by fresh
                // defaults when UseIPv4 is set to true again.
                if (UseIPv4 == value)
                {
                    return;
                }

                IPv4 = value ? new IPv4Settings(true) : null;
            }
        }

        public IPv4Settings IPv4 { get; protected set; }

		public bool UseIPv6
		{
			get => false;
			set
			{
			}
		}

		public Ethernet()
		{
		}
    }
}
