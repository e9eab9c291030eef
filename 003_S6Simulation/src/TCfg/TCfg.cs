/*
 * Wraps the native transport configuration content of a logger for managed code.
 * ITCfgContentProvider reports the native interface name it is registered under and creates empty
 * configurations. ITCfgConfiguration exposes each scalar field as a property whose accessors
 * forward to Content.Get and Content.Set with the value alone. Its setter methods write several
 * related fields at once, each under an explicit field name. No member checks ranges or array
 * lengths itself, so any limits are left to the native content.
 */
using System;
using System.Globalization;
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.TCfg
{
    /// <summary>Content provider of the transport configuration (stream "TransportConfig" of format V0000).</summary>
    public class ITCfgContentProvider : IUcfsContentProvider
    {
        /// <summary>
        /// The constructor is internal, so code outside the assembly cannot build the provider
        /// directly. IUcfsFactory.GetContentProvider creates providers with
        /// Activator.CreateInstance(type, true), which can reach a non-public parameterless
        /// constructor. It then attaches the native implementation, the factory and the key.
        /// </summary>
        internal ITCfgContentProvider()
        {
        }

        /// <summary>Name the provider is registered under with the UcfsRegistry.</summary>
        public static string InterfaceName
        {
            get
            {
                // The name is read from the native module on every access and is not cached here.
                return NativeModule.TCfgInterfaceName;
            }
        }

        /// <summary>Creates an empty transport configuration of this provider.</summary>
        public ITCfgConfiguration CreateConfiguration()
        {
            return this.CreateContent<ITCfgConfiguration>();
        }
    }

    /// <summary>
    /// The transport configuration of a logger: when and how it sends its data (server, PPP, WLAN, IPv4).
    /// The members get and set the fields of the native content, which stores copies.
    /// </summary>
    public class ITCfgConfiguration : IUcfsContent
    {
        /// <summary>
        /// The native content goes to the base class, and every member below reaches it through
        /// Content.
        /// </summary>
        internal ITCfgConfiguration(de.velmerix.lib.UCFS.IUCFSContent content)
            : base(content)
        {
        }

        public string Apn
        {
            get
            {
                // String fields like this one are read and written whole. Get and Set receive no
                // field name from here, so the field is chosen inside those calls.
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string BasePath
        {
            get
            {
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string Description
        {
            get
            {
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string FtpPassword
        {
            get
            {
                // The value passes through unchanged in both directions, like every other string
                // field of this class.
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string FtpServer
        {
            get
            {
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string FtpUser
        {
            get
            {
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string ModemPin
        {
            get
            {
                // Kept as a string, so leading zeros survive; for example, "0042" stays four
                // characters instead of becoming 42.
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string PppPassword
        {
            get
            {
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string PppUser
        {
            get
            {
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string Uuid
        {
            get
            {
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public string Vin
        {
            get
            {
                return this.Content.Get<string>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public bool Encrypted
        {
            get
            {
                // This only records the flag in the configuration; setting it encrypts nothing in
                // this wrapper.
                return this.Content.Get<bool>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public bool ForceModemUpdate
        {
            get
            {
                return this.Content.Get<bool>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public bool PeriodicalTransmission
        {
            get
            {
                // PeriodicalTransmission and the TransmissionOn flags are separate bool fields.
                // Each setter makes a single Set call, so in this wrapper enabling one trigger
                // leaves the others as they were, and several can be on together.
                return this.Content.Get<bool>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public bool TransmissionOnGroupFilled
        {
            get
            {
                return this.Content.Get<bool>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public bool TransmissionOnK15Off
        {
            get
            {
                return this.Content.Get<bool>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public bool TransmissionOnNetAvailable
        {
            get
            {
                return this.Content.Get<bool>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public bool TransmissionOnStart
        {
            get
            {
                return this.Content.Get<bool>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        /// <summary>Gets or sets the baud rate of a serial modem in units of 100 baud.</summary>
        public int Baudrate
        {
            // Example: 1152 stands for 115200 baud. The value is not scaled here, so callers pass
            // the count of hundreds.
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        /// <summary>Gets or sets the device type (0 UniCAN, 3 UniCAN 3).</summary>
        public int DeviceType
        {
            get
            {
                // Stored as a plain int; the setter does not reject values other than the two
                // listed.
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int FastRetries
        {
            // FastRetries, SlowRetries, WaitFastTransmission and WaitSlowTransmission are
            // independent int fields; no relation between the counts and the waits is enforced
            // here.
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int FtpPort
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        /// <summary>Gets or sets the hardware interface (0 none, 1 serial modem, 5/6 modem, 10 RNDIS, 11 LAN, 12 WLAN).</summary>
        public int HWInterface
        {
            get
            {
                // Any int is accepted; the setter does not check it against the listed codes, so
                // for example 2 is stored as given.
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int HoldTime
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int IdleDisconnect
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int MaxFileSize
        {
            // A plain int field with no unit conversion or limit applied in this wrapper.
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int MaxFinalDuration
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int MaxTransmissions
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int MinQuality
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int NWSelect
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int PppAuthentication
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int PppType
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int SerialConfiguration
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int ServerAuthenticationType
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int ServerType
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int SlowRetries
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int TransmissionRate
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int WaitFastTransmission
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        public int WaitSlowTransmission
        {
            get
            {
                return this.Content.Get<int>();
            }
            set
            {
                this.Content.Set(value);
            }
        }

        /// <summary>Sets the IPv4 settings of a network interface (addresses as 4 bytes each).</summary>
        public void SetIpv4AddressInfo(bool dhcp, bool useFallback, bool dhcpServer, bool singleClient, byte[] address, byte[] mask, byte[] gateway, byte[] dns1, byte[] dns2)
        {
            // The nine fields are written one after another in this order, each with its own Set
            // call. The byte arrays are handed over as they are, so their 4-byte length is not
            // checked here. Example: address {192,168,0,10} with mask {255,255,255,0} and the DHCP
            // flags false describe a fixed address.
            this.Content.Set(dhcp, "Ipv4Dhcp");
            this.Content.Set(useFallback, "Ipv4UseFallback");
            this.Content.Set(dhcpServer, "Ipv4DhcpServer");
            this.Content.Set(singleClient, "Ipv4SingleClient");
            this.Content.Set(address, "Ipv4Address");
            this.Content.Set(mask, "Ipv4Mask");
            this.Content.Set(gateway, "Ipv4Gateway");
            this.Content.Set(dns1, "Ipv4Dns1");
            this.Content.Set(dns2, "Ipv4Dns2");
        }

        /// <summary>Sets the preferred mobile network at index (country and network code).</summary>
        public void SetPreferredNetwork(int index, int mcc, int mnc)
        {
            // The field name carries the index; for example, index 2 with mcc 100 and mnc 20
            // stores {100, 20} under "PreferredNetwork2". The invariant culture keeps the digits
            // and minus sign the same whatever the current culture. The index range is not checked
            // here.
            this.Content.Set(new int[] { mcc, mnc }, "PreferredNetwork" + index.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Sets the WLAN security mode and its key.</summary>
        public void SetWlanSec(int security, byte[] key)
        {
            // Mode and key are written as two separate fields, and the key array is passed
            // unchanged with no length check.
            this.Content.Set(security, "WlanSecurity");
            this.Content.Set(key, "WlanKey");
        }

        /// <summary>Sets the WLAN name and whether the logger probes for it actively.</summary>
        public void SetWlanSsid(string ssid, bool activeProbe)
        {
            // Writing both fields in one method means the probe flag is set every time the name is
            // set.
            this.Content.Set(ssid, "WlanSsid");
            this.Content.Set(activeProbe, "WlanActiveProbe");
        }
    }
}
