namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Parser {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum EapAuthType {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        PAP,
        
        /// <remarks/>
        CHAP,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("MS-CHAP")]
        MSCHAP,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("MS-CHAPv2")]
        MSCHAPv2,
        
        /// <remarks/>
        PSK,
    }
}
