using System;
using System.ComponentModel;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// Verfahren (Dialup, GPRS, CSD)
    /// </summary>
    public enum PppType
    {
        /// <summary>
        /// Members have implicit values 0 to 5 in declaration order, so inserting or reordering
        /// members changes the numbers of those after it.
        /// </summary>
        Direct,

        MSRas,

        Gprs,

        Inet,
        Wlan,
        Cdma
    }
    /// <summary>
    /// Handshaking Type
    /// </summary>
    public enum SerialHandshaking
    {
        /// <summary>
        /// None is 0 and therefore the default handshaking value.
        /// </summary>
        None,           //!< No flow control

        XOnOff,         //!< use XON/XOFF

        Hardware        //!< use RTS/CTS
    };

    /// <summary>
    /// NONE is 0 and therefore the default; unlike eNetAuthent this enum has no Flags attribute.
    /// </summary>
    public enum eLanSecurity
    {
        /// <summary>
        /// The Description text is independent of the member name, so renaming a member does not
        /// change it.
        /// </summary>
        [Description("None")]
        NONE,
        /** @brief PEAP with Mschapv2 (Credentials Login)               */
        [Description("Ieee8021XPeapCred")]
        IEEE8021X_PEAP_CRED,
        /** @brief TLS (needs Certificate)                              */
        [Description("Ieee8021XTlsCert")]
        IEEE8021X_TLS_CERT
    }

    /** @brief  This enum provides bitfields for the possible
     *          network authentication to different Server.
     */
    [Flags]
    public enum eNetAuthent
    {
      /** @brief No Authentification                                  */
      NONE = 0x00,
      /** @brief PAP                                                  */
      TTLS_PAP = 0x01,
      /** @brief CHAP                                                 */
      TTLS_CHAP = 0x02,
      /** @brief MS-CHAP                                              */
      TTLS_MSCHAP = 0x04,
      /** @brief MS-CHAPv2                                            */
      TTLS_MSCHAPV2 = 0x08,
      /** @brief MSCHAPV2                                             */
      PEAP_MSCHAPV2 = 0x10

    };

    /** @brief      This enum provides the possible methods for checking
     *              the network connection status.
     */
    public enum eNetConnCheckType
    {
        /** @brief not used yet                                       */
        NotConfigured,

        /** @brief      no checking mechanism, interface is ignored
         *              for the network connection status                    */
        None,

        /** @brief      interface must be "up" during session start       */
        Start,

        /** @brief      interface must be "up" during the whole session    */
        All,

    };

    /// <summary>
    /// Security Type
    /// </summary>
    public enum eWlanSecurity
    {
        /// <summary>
        /// Values are explicit, 0 to 6, so reordering members keeps each number.
        /// </summary>
        [Description("None")]
        NONE = 0,
        [Description("WepOpen")]
        WEP_OPEN = 1,
        [Description("WepShared")]
        WEP_SHARED = 2,
        [Description("WpaPsk")]
        WPA_PSK = 3,
        [Description("Wpa2Psk")]
        WPA2_PSK = 4,
        [Description("WpaEap")]
        WPA_EAP = 5,
        [Description("Wpa2Eap")]
        WPA2_EAP = 6
    }



}
