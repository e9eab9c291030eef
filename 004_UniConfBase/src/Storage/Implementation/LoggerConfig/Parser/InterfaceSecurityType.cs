namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Parser {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum InterfaceSecurityType {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        WEP_OPEN,
        
        /// <remarks/>
        WEP_SHARED,
        
        /// <remarks/>
        WPA_PSK,
        
        /// <remarks/>
        WPA2_PSK,
        
        /// <remarks/>
        WPA_EAP,
        
        /// <remarks/>
        WPA2_EAP,
        
        /// <remarks/>
        EAP,
        
        /// <remarks/>
        PPP,
        
        /// <remarks/>
        TKIP,
        
        /// <remarks/>
        AES,
        
        /// <remarks/>
        EAP_TLS,
        
        /// <remarks/>
        EAP_PEAP,
    }
}
