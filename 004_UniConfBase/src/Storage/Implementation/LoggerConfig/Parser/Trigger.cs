namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Parser {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public enum Trigger {
        
        /// <remarks/>
        Start,
        
        /// <remarks/>
        Periodic,
        
        /// <remarks/>
        End,
    }
}
