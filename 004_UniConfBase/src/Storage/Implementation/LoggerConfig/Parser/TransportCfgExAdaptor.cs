namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Parser {
    using DE.Velmerix.UniConf.Base.Interfaces;

    /// <summary>
    /// Maps the model's WLAN settings to the names of the extended transport configuration (TransportCfgEx).
    /// </summary>
    public static class TransportCfgExAdaptor {

        /// <summary>
        /// The interface security of a WLAN security mode. The XML names the cipher of a pre-shared key
        /// (WPA: TKIP, WPA2: AES) and the EAP method of WPA-Enterprise (WPA: EAP-TLS, WPA2: PEAP, in the order
        /// of the model's enterprise modes); open and WEP modes keep their names.
        /// </summary>
        public static InterfaceSecurityType GetInterfaceSecurityType(eWlanSecurity security) {
            // Any value without a case maps to None.
            switch (security) {
                case eWlanSecurity.WEP_OPEN:
                    return InterfaceSecurityType.WEP_OPEN;
                case eWlanSecurity.WEP_SHARED:
                    return InterfaceSecurityType.WEP_SHARED;
                case eWlanSecurity.WPA_PSK:
                    // The pre-shared-key modes are written by their cipher, although the enum also
                    // has WPA_PSK and WPA2_PSK members.
                    return InterfaceSecurityType.TKIP;
                case eWlanSecurity.WPA2_PSK:
                    return InterfaceSecurityType.AES;
                case eWlanSecurity.WPA_EAP:
                    return InterfaceSecurityType.EAP_TLS;
                case eWlanSecurity.WPA2_EAP:
                    return InterfaceSecurityType.EAP_PEAP;
                default:
                    return InterfaceSecurityType.None;
            }
        }

        /// <summary>
        /// The EAP tunnel and inner authentication of a network authentication; of several flags the PEAP one
        /// and then the strongest TTLS one counts.
        /// </summary>
        public static void GetEapTunAuthType(eNetAuthent authent, out EapTunnelType tunnel, out EapAuthType auth) {
            // The flags are tested in this order and the first hit decides. For example,
            // PEAP_MSCHAPV2 | TTLS_PAP gives PEAP with MSCHAPv2, and TTLS_CHAP | TTLS_PAP gives
            // TTLS with CHAP.
            if ((authent & eNetAuthent.PEAP_MSCHAPV2) != 0) {
                tunnel = EapTunnelType.PEAP;
                auth = EapAuthType.MSCHAPv2;
            }
            else if ((authent & eNetAuthent.TTLS_MSCHAPV2) != 0) {
                tunnel = EapTunnelType.TTLS;
                auth = EapAuthType.MSCHAPv2;
            }
            else if ((authent & eNetAuthent.TTLS_MSCHAP) != 0) {
                tunnel = EapTunnelType.TTLS;
                auth = EapAuthType.MSCHAP;
            }
            else if ((authent & eNetAuthent.TTLS_CHAP) != 0) {
                tunnel = EapTunnelType.TTLS;
                auth = EapAuthType.CHAP;
            }
            else if ((authent & eNetAuthent.TTLS_PAP) != 0) {
                tunnel = EapTunnelType.TTLS;
                auth = EapAuthType.PAP;
            }
            else {
                // When no known flag is set, including 0, both outputs are None; both out values
                // are always assigned.
                tunnel = EapTunnelType.None;
                auth = EapAuthType.None;
            }
        }
    }
}
