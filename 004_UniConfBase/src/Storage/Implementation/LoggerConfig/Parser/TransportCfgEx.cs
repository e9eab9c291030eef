/*
 * Defines the object model that XmlSerializer turns into the extended transport XML:
 * TransportCfgEx is the root element, and its nested types are child elements. Plain properties
 * become attributes, other objects become child elements, and lists become wrapper elements.
 * Serialize is the only behaviour; it writes the whole tree as indented UTF-8 text with no
 * namespace declarations. XmlSerializer leaves out null strings and null child objects. Value-type
 * attributes (numbers, bools, enums) are always written, except where a matching XmlIgnore'd
 * xxxSpecified flag is false. Property names are used exactly as written, so renaming one changes
 * the XML.
 */
namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Parser {
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// The extended transport configuration of a UniCAN 3 logger (WPA-Enterprise or extended configuration),
    /// written by TransportCreatorEx as XML into the TransportConfigEx content.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class TransportCfgEx {

        /// <summary>
        /// These are attributes of the root element; a null guid, n or cm is left out, while ver is
        /// always written, even when 0.
        /// </summary>
        [XmlAttribute] public int ver { get; set; }
        [XmlAttribute] public string guid { get; set; }
        [XmlAttribute] public string n { get; set; }
        [XmlAttribute] public string cm { get; set; }

        /// <summary>
        /// A null child object writes no element, so the logger gets only the sections that were
        /// set.
        /// </summary>
        public DeviceElementType Device { get; set; }
        public VehicleElementType Vcl { get; set; }
        public FileTransferType FT { get; set; }
        /// <summary>
        /// A list is written as a wrapper element named after the property, with one element per
        /// item named after the item type. For example, two triggers give an UTr element holding
        /// two TriggerElementType elements. A null list is omitted, and an empty list gives an
        /// empty element.
        /// </summary>
        public List<TriggerElementType> UTr { get; set; }
        public List<ServerType> SrvL { get; set; }
        public List<InterfaceType> IntL { get; set; }
        public MqttServerType Mqtt { get; set; }

        /// <summary>The configuration as XML text (UTF-8 declared).</summary>
        public string Serialize() {
            var serializer = new XmlSerializer(typeof(TransportCfgEx));
            var namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding the
            // xsi and xsd declarations to the root.
            namespaces.Add(string.Empty, string.Empty);
            using (var stream = new MemoryStream()) {
                // UTF8Encoding(false) writes no byte order mark, so the returned string begins
                // directly with the XML declaration.
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true })) {
                    // The inner using disposes the writer before ToArray, which flushes all of its
                    // buffered output into the stream.
                    serializer.Serialize(writer, this, namespaces);
                }
                // The bytes are decoded with the same UTF-8 encoding the writer used.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class DeviceElementType {
        [XmlAttribute] public string minFW { get; set; }
        [XmlAttribute] public string serial { get; set; }
        /// <summary>
        /// A uint attribute is always written, so an unset type appears as 0.
        /// </summary>
        [XmlAttribute] public uint type { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class VehicleElementType {
        [XmlAttribute] public string vin { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class FileTransferType {
        /// <summary>
        /// An enum attribute is written as the member's name, not its number.
        /// </summary>
        [XmlAttribute] public FileType ftype { get; set; }
        [XmlAttribute] public uint size { get; set; }
        [XmlAttribute] public uint cpr { get; set; }
        [XmlAttribute] public uint sRC { get; set; }
        [XmlAttribute] public uint sRT { get; set; }
        [XmlAttribute] public uint fRC { get; set; }
        [XmlAttribute] public uint fRT { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class TriggerElementType {
        [XmlAttribute] public Trigger t { get; set; }
        [XmlAttribute] public int del { get; set; }
        [XmlAttribute] public int per { get; set; }
        [XmlAttribute] public int dur { get; set; }
        /// <summary>
        /// Bool attributes are always written as "true" or "false".
        /// </summary>
        [XmlAttribute] public bool con { get; set; }
        [XmlAttribute] public bool nod { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class ServerType {
        [XmlAttribute] public string n { get; set; }
        [XmlAttribute] public ServerProtocolType proto { get; set; }
        [XmlAttribute] public string host { get; set; }
        [XmlAttribute] public int port { get; set; }
        /// <summary>
        /// The @ only escapes the C# keyword, so the attribute is named base.
        /// </summary>
        [XmlAttribute] public string @base { get; set; }
        [XmlAttribute] public string user { get; set; }
        [XmlAttribute] public string pass { get; set; }
        [XmlAttribute] public string api { get; set; }
        [XmlAttribute] public uint fRC { get; set; }
        [XmlAttribute] public uint fRT { get; set; }
        [XmlAttribute] public uint sRC { get; set; }
        [XmlAttribute] public uint sRT { get; set; }
        [XmlAttribute] public bool crc { get; set; }
        /// <summary>
        /// sLim is written only when sLimSpecified is true; otherwise the attribute is left out
        /// entirely instead of being written as 0.
        /// </summary>
        [XmlAttribute] public int sLim { get; set; }
        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML; XmlSerializer reads it only by the sLim
        /// plus Specified naming rule.
        /// </summary>
        [XmlIgnore] public bool sLimSpecified { get; set; }
        [XmlAttribute] public string srvCA { get; set; }
        [XmlAttribute] public bool checkCA { get; set; }
        [XmlAttribute] public bool checkCert { get; set; }
        [XmlAttribute] public bool checkURI { get; set; }
        [XmlAttribute] public bool checkLogin { get; set; }
        [XmlAttribute] public bool devCerts { get; set; }
        [XmlAttribute] public bool explicitTLS { get; set; }
        [XmlAttribute] public string auxhost { get; set; }
        [XmlAttribute] public int auxport { get; set; }
        [XmlAttribute] public string auxbase { get; set; }

        /// <summary>
        /// This gives a CertL wrapper holding CertElementType elements, and it is omitted when
        /// null.
        /// </summary>
        public List<CertElementType> CertL { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class CertElementType {
        [XmlAttribute] public string n { get; set; }
        [XmlAttribute] public bool priv { get; set; }
        [XmlAttribute] public bool pub { get; set; }
        /// <summary>
        /// XmlText makes Value the text content of the element, beside its n, priv and pub
        /// attributes.
        /// </summary>
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class MqttServerType {
        [XmlAttribute] public string proto { get; set; }
        [XmlAttribute] public string host { get; set; }
        [XmlAttribute] public int port { get; set; }
        [XmlAttribute] public bool perm { get; set; }
        [XmlAttribute] public uint hbeat { get; set; }

        /// <summary>
        /// Each of these becomes a child element of the Mqtt element when set.
        /// </summary>
        public MqttScfgType Scfg { get; set; }
        public MqttLoginType Login { get; set; }
        public MqttCertsType Certs { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class MqttScfgType {
        [XmlAttribute] public string tp { get; set; }
        [XmlAttribute] public uint pr { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class MqttLoginType {
        [XmlAttribute] public string user { get; set; }
        [XmlAttribute] public string pass { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class MqttCertsType {
        [XmlAttribute] public bool deviceCert { get; set; }
        [XmlAttribute] public bool checkCert { get; set; }
        [XmlAttribute] public bool checkCA { get; set; }
        [XmlAttribute] public bool checkURI { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class InterfaceType {
        /// <summary>
        /// The type and sec enums are written by member name; server is omitted when null.
        /// </summary>
        [XmlAttribute] public InterfaceTypeType type { get; set; }
        [XmlAttribute] public string server { get; set; }
        [XmlAttribute] public InterfaceSecurityType sec { get; set; }
        [XmlAttribute] public string ssid { get; set; }
        [XmlAttribute] public bool probe { get; set; }
        /// <summary>
        /// As with sLim, probe is written only when this flag is true.
        /// </summary>
        [XmlIgnore] public bool probeSpecified { get; set; }

        /// <summary>
        /// These are optional child sections of one interface element; any that are null are left
        /// out.
        /// </summary>
        public InterfaceKeyType Key { get; set; }
        public InterfaceEapType Eap { get; set; }
        public Ipv4Type Ipv4 { get; set; }
        public Ipv4SrvType Ipv4Srv { get; set; }
        public InterfacePppType Ppp { get; set; }
        public InterfaceSimType Sim { get; set; }
        public InterfaceConnTestType ConnT { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class InterfaceKeyType {
        [XmlAttribute] public string key { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class InterfaceEapType {
        [XmlAttribute] public EapTunnelType tun { get; set; }
        [XmlAttribute] public EapAuthType auth { get; set; }
        [XmlAttribute] public string anon { get; set; }
        [XmlAttribute] public string user { get; set; }
        [XmlAttribute] public string pass { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class Ipv4Type {
        [XmlAttribute] public bool dhcp { get; set; }
        [XmlAttribute] public bool fback { get; set; }
        /// <summary>
        /// fback is written only when fbackSpecified is true, while dhcp is always written.
        /// </summary>
        [XmlIgnore] public bool fbackSpecified { get; set; }
        [XmlAttribute] public string addr { get; set; }
        [XmlAttribute] public string mask { get; set; }
        [XmlAttribute] public string gw { get; set; }
        [XmlAttribute] public string dns1 { get; set; }
        [XmlAttribute] public string dns2 { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class Ipv4SrvType {
        /// <summary>
        /// This attribute is also named base, the same as in ServerType.
        /// </summary>
        [XmlAttribute] public string @base { get; set; }
        [XmlAttribute] public bool sglclt { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class InterfacePppType {
        [XmlAttribute] public string auth { get; set; }
        [XmlAttribute] public string user { get; set; }
        [XmlAttribute] public string pass { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class InterfaceSimType {
        [XmlAttribute] public string apn { get; set; }
        [XmlAttribute] public string pin { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class InterfaceConnTestType {
        /// <summary>
        /// Here type is a free string, not an enum, so any value set is written unchanged.
        /// </summary>
        [XmlAttribute] public string type { get; set; }
        [XmlAttribute] public string uri { get; set; }
    }
}
