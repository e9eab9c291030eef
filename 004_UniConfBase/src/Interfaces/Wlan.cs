/*
 * Serializable WLAN settings covering SSID, security mode, authentication and EAP credentials as
 * data-contract members. Key and EapPassword never return null, and Ssid never stores null through
 * its setter.
 */
using System.Runtime.Serialization;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// encrypted/obfuscated data
    /// </summary>
    [DataContract]
    public class Wlan : NetworkDataInterface
    {
        public Wlan()
        {
            // Assigning string.Empty to the MappedString fields relies on a conversion from
            // string; the default security mode is WPA2_PSK.
            key = string.Empty;
            ssid = string.Empty;
            WlanSecurity = eWlanSecurity.WPA2_PSK;
            eapPass = string.Empty;
        }

        private MappedString key; //WPA key if any set, and it's mapped
        [DataMember]
        public MappedString Key 
        {
            // The fallback covers fields that were never set, such as on an instance a
            // DataContractSerializer creates without running the constructor.
            get { return key ?? new MappedString(); }
            set { key = value ?? new MappedString(); }
        }

        private string ssid;
        [DataMember]
        public string Ssid 
        { 
            get { return ssid; }
            set { ssid = value ?? string.Empty; }
        }

        [DataMember]
        public bool ActiveProbe { get; set; }

        [DataMember]
        public eWlanSecurity WlanSecurity { get; set; }

        [DataMember]
        public eNetAuthent NetAuthent { get; set; }

        /// <summary>
        /// EmitDefaultValue=false leaves null EAP fields out of the serialized data.
        /// </summary>
        [DataMember(EmitDefaultValue=false)]
        public string EapServerCert { get; set; }

        [DataMember(EmitDefaultValue=false)]
        public string EapServerCertShadowCopy { get; set; }

        [DataMember(EmitDefaultValue=false)]
        public string EapUser { get; set; }

        [DataMember(EmitDefaultValue=false)]
        public string EapAnonUser { get; set; }

        private MappedString eapPass;
        [DataMember(EmitDefaultValue=false)]
        public MappedString EapPassword
        {
            get { return eapPass ?? new MappedString(); }
            set { eapPass = value ?? new MappedString(); }
        }
    }
}
