namespace DE.Velmerix.UniConf.Model.Diagnose.Parser 
{
  using System.CodeDom.Compiler;
  using System.Xml.Schema;
  using System.Xml.Serialization;
  using System.Xml;
  using System;
  using System.Windows;


  /// <remarks/>
  [System.SerializableAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
  public enum CompuMethodTypeCmType
  {

    /// <remarks/>
    linear,

    /// <remarks/>
    identity,

    /// <remarks/>
    flag,

    /// <remarks/>
    text,
  }

}

namespace DE.Velmerix.UniConf.Model.Diagnose.Parser 
{
  using System.CodeDom.Compiler;
  using System.Xml.Schema;
  using System.Xml.Serialization;
  using System.Xml;
  using System;
  using System.Windows;


  /// <remarks/>
  [System.SerializableAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
  public enum DiagInterfaceType
  {

    /// <remarks/>
    CAN,
  }

  /// <remarks/>
  [System.SerializableAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
  public enum ProtocolType
  {

    /// <remarks/>
    OBD2,

    /// <remarks/>
    J1939,

    /// <remarks/>
    UDS,
  }

  /// <remarks/>
  [System.SerializableAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
  public enum CanFrameTypeType
  {

    /// <remarks/>
    standard,

    /// <remarks/>
    extended,

    /// <remarks/>
    auto,
  }

  /// <remarks/>
  [System.SerializableAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
  public enum RawDataTypeType
  {

    /// <remarks/>
    @int,

    /// <remarks/>
    @uint,

    /// <remarks/>
    @float,

    /// <remarks/>
    data,
  }

  /// <remarks/>
  [System.SerializableAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
  public enum ByteOrderType
  {

    /// <remarks/>
    intel,

    /// <remarks/>
    motorola,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("rev-intel")]
    revintel,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("rev-motorola")]
    revmotorola,
  }
}
