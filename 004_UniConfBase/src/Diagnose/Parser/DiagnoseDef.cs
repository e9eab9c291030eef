namespace DE.Velmerix.UniConf.Model.Diagnose.Parser
{
    // ReSharper disable InconsistentNaming
    // ReSharper disable PropertyCanBeMadeInitOnly.Global
    // ReSharper disable CollectionNeverUpdated.Global
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType=true)]
    [XmlRoot(Namespace="", IsNullable=false)]
    public class DiagnoseDef {
        [XmlAttribute(AttributeName="noNamespaceSchemaLocation", Namespace="http://www.w3.org/2001/XMLSchema-instance")]
        public string Schema = "DiagnoseDefinition.xsd";
        
        [XmlElement("ProtocolClient")]
        public List<DiagnoseDefProtocolClient> ProtocolClient {
            get;
            set;
        }

        public DiagnoseDef() {
            ProtocolClient = new List<DiagnoseDefProtocolClient>();
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType=true)]
    public class DiagnoseDefProtocolClient {
        public InterfaceParType InterfacePar {
            get;
            set;
        }

        public CommParType CommPar {
            get;
            set;
        }

        public ClientParType ClientPar {
            get;
            set;
        }

        [XmlElement("Ecu")]
        public List<DiagnoseDefProtocolClientEcu> Ecu {
            get;
            set;
        }

        [XmlAttribute()]
        public ProtocolType protocol {
            get;
            set;
        }

        [XmlAttribute()]
        public string name {
            get;
            set;
        }

        public DiagnoseDefProtocolClient() {
            Ecu = new List<DiagnoseDefProtocolClientEcu>();
            ClientPar = new ClientParType();
            CommPar = new CommParType();
            InterfacePar = new InterfaceParType();
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType=true)]
    public class DiagnoseDefProtocolClientEcuParameterGroups {
        [XmlElement("ParameterGroup")]
        public List<ParameterGroupType> ParameterGroup {
            get;
            set;
        }

        public DiagnoseDefProtocolClientEcuParameterGroups() {
            ParameterGroup = new List<ParameterGroupType>();
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType=true)]
    public class DiagnoseDefProtocolClientEcuServices {
        [XmlElement("Service")]
        public List<ServiceType> Service {
            get;
            set;
        }

        public DiagnoseDefProtocolClientEcuServices() {
            Service = new List<ServiceType>();
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType=true)]
    public class DiagnoseDefProtocolClientEcu {
        [XmlElement("ParameterGroups", typeof(DiagnoseDefProtocolClientEcuParameterGroups))]
        [XmlElement("Services", typeof(DiagnoseDefProtocolClientEcuServices))]
        public object Item {
            get;
            set;
        }

        [XmlAttribute()]
        public int address {
            get;
            set;
        }

        [XmlAttribute()]
        public string name {
            get;
            set;
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType=true)]
    public class ParameterGroupTypeSignal {
        [XmlAttribute()]
        public int spn {
            get;
            set;
        }

        [XmlAttribute()]
        public string name {
            get;
            set;
        }

        [XmlAttribute()]
        public string longName {
            get;
            set;
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlRoot(Namespace="", IsNullable=true)]
    public class InterfaceParType {
        [XmlAttribute()]
        public DiagInterfaceType intfType {
            get;
            set;
        }

        [XmlAttribute()]
        [DefaultValue(500000)]
        public int bitrate {
            get;
            set;
        }

        [XmlAttribute()]
        [DefaultValue(CanFrameTypeType.auto)]
        public CanFrameTypeType frameType {
            get;
            set;
        }

        [XmlAttribute()]
        [DefaultValue(1)]
        public int port {
            get;
            set;
        }

        public InterfaceParType() {
            bitrate = 500000;
            frameType = CanFrameTypeType.auto;
            port = 1;
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlRoot(Namespace="", IsNullable=true)]
    public class ClientParType {
        [XmlAttribute()]
        public bool ignOffAct {
            get;
            set;
        }

        [XmlAttribute()]
        public bool logSuppPar {
            get;
            set;
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlRoot(Namespace="", IsNullable=true)]
    public class CommParType {
        [XmlAttribute()]
        public int toP2Can {
            get;
            set;
        }

        [XmlAttribute()]
        public int toP2sCan {
            get;
            set;
        }

        [XmlAttribute()]
        public int toNAr {
            get;
            set;
        }

        [XmlAttribute()]
        public int toNCr {
            get;
            set;
        }

        [XmlAttribute()]
        public bool singleReq {
            get;
            set;
        }

        [XmlAttribute()]
        public bool forceEobd {
            get;
            set;
        }

        [XmlAttribute()]
        public bool forcePduLen {
            get;
            set;
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlRoot(Namespace="", IsNullable=true)]
    public class SignalType {
        public CompuMethodType CompuMethod {
            get;
            set;
        }

        [XmlAttribute()]
        public string name {
            get;
            set;
        }

        [XmlAttribute()]
        public string description {
            get;
            set;
        }

        [XmlAttribute()]
        public uint firstBit {
            get;
            set;
        }

        [XmlAttribute()]
        public uint bitLen {
            get;
            set;
        }

        [XmlAttribute()]
        [DefaultValue(ByteOrderType.intel)]
        public ByteOrderType order {
            get;
            set;
        }

        [XmlAttribute()]
        public RawDataTypeType dataType {
            get;
            set;
        }

        public SignalType() {
            CompuMethod = new CompuMethodType();
            order = ByteOrderType.intel;
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlRoot(Namespace="", IsNullable=true)]
    public class CompuMethodType {
        [XmlAttribute()]
        public CompuMethodTypeCmType cmType {
            get;
            set;
        }

        [XmlAttribute()]
        [DefaultValue(1d)]
        public double factor {
            get;
            set;
        }

        [XmlAttribute()]
        [DefaultValue(0d)]
        public double offset {
            get;
            set;
        }

        [XmlAttribute()]
        public string unit {
            get;
            set;
        }

        [XmlAttribute()]
        public double min {
            get;
            set;
        }

        [XmlIgnore()]
        public bool minSpecified {
            get;
            set;
        }

        [XmlAttribute()]
        public double max {
            get;
            set;
        }

        [XmlIgnore()]
        public bool maxSpecified {
            get;
            set;
        }

        [XmlAttribute()]
        public string format {
            get;
            set;
        }

        public CompuMethodType() {
            factor = 1d;
            offset = 0d;
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlRoot(Namespace="", IsNullable=true)]
    public class ParameterGroupType {
        [XmlElement("Signal")]
        public List<ParameterGroupTypeSignal> Signal {
            get;
            set;
        }

        [XmlAttribute(DataType="hexBinary")]
        public byte[] pgn {
            get;
            set;
        }

        [XmlAttribute()]
        [DefaultValue(6)]
        public int prio {
            get;
            set;
        }

        [XmlAttribute()]
        public bool request {
            get;
            set;
        }

        public ParameterGroupType() {
            Signal = new List<ParameterGroupTypeSignal>();
            prio = 6;
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlRoot(Namespace="", IsNullable=true)]
    public class ServiceType {
        [XmlElement("Parameter")]
        public List<ParameterType> Parameter {
            get;
            set;
        }

        [XmlAttribute(DataType="hexBinary")]
        public byte[] sid {
            get;
            set;
        }

        [XmlAttribute()]
        public string description {
            get;
            set;
        }

        public ServiceType() {
            Parameter = new List<ParameterType>();
        }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DesignerCategory("code")]
    [XmlRoot(Namespace="", IsNullable=true)]
    public class ParameterType {
        [XmlElement("Signal")]
        public List<SignalType> Signal {
            get;
            set;
        }

        [XmlAttribute(DataType="hexBinary")]
        public byte[] pid {
            get;
            set;
        }

        [XmlAttribute()]
        public int length {
            get;
            set;
        }

        [XmlIgnore()]
        public bool lengthSpecified {
            get;
            set;
        }

        [XmlAttribute()]
        public string name {
            get;
            set;
        }

        [XmlAttribute()]
        public string longName {
            get;
            set;
        }

        [XmlAttribute()]
        public string description {
            get;
            set;
        }

        [XmlAttribute()]
        [DefaultValue(true)]
        public bool channel {
            get;
            set;
        }

        [XmlAttribute()]
        public bool eventLog {
            get;
            set;
        }

        [XmlIgnore()]
        public bool eventLogSpecified {
            get;
            set;
        }

        [XmlAttribute()]
        public bool sglShot {
            get;
            set;
        }

        [XmlIgnore()]
        public bool sglShotSpecified {
            get;
            set;
        }

        [XmlAttribute()]
        public bool single {
            get;
            set;
        }

        [XmlIgnore()]
        public bool singleSpecified {
            get;
            set;
        }

        public ParameterType() {
            Signal = new List<SignalType>();
            channel = true;
        }
    }
}
