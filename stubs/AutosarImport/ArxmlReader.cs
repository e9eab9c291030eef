// Stands in for the maker's AUTOSAR import library (DE.Velmerix.Library.AutosarImport.Data), which is not available here:
// reads the clusters, ECU instances, frames, PDUs, signals and compu methods of an AUTOSAR 4 document.
// References (*-REF) are resolved by the absolute path of SHORT-NAMEs ("/Package/Element/...").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DE.Velmerix.Library.AutosarImport.Data
{
    internal sealed class ArxmlReader
    {
        internal static readonly XNamespace Ar4 = "http://autosar.org/schema/r4.0";

        private readonly XElement root;
        private readonly Dictionary<string, XElement> byPath = new Dictionary<string, XElement>();
        private readonly Dictionary<XElement, Signal> signals = new Dictionary<XElement, Signal>();

        internal ArxmlReader(XElement root)
        {
            this.root = root;
            IndexShortNames(root, string.Empty);
        }

        internal void ReadNetworks(IList<INetwork> networks)
        {
            foreach (XElement cluster in this.root.Descendants())
            {
                if (cluster.Name == Ar4 + "CAN-CLUSTER")
                {
                    var network = new CanNetwork { Name = Text(cluster, "SHORT-NAME"), Comment = Desc(cluster) };
                    XElement baudrate = cluster.Descendants(Ar4 + "BAUDRATE").FirstOrDefault();
                    XElement fdBaudrate = cluster.Descendants(Ar4 + "CAN-FD-BAUDRATE").FirstOrDefault();
                    if (baudrate != null)
                    {
                        network.Bitrate = (int)ParseLong(baudrate.Value);
                    }
                    if (fdBaudrate != null)
                    {
                        network.BitrateFD = (int)ParseLong(fdBaudrate.Value);
                    }
                    ReadNodes(cluster, network.NetworkNodes, true);
                    networks.Add(network);
                }
                else if (cluster.Name == Ar4 + "ETHERNET-CLUSTER")
                {
                    var network = new EthernetNetwork { Name = Text(cluster, "SHORT-NAME"), Comment = Desc(cluster) };
                    ReadNodes(cluster, network.NetworkNodes, false);
                    networks.Add(network);
                }
            }
        }

        // The ECU instances connected to the cluster (by a COMM-CONNECTOR or a frame port), each with the frames it sends.
        private void ReadNodes(XElement cluster, IList<INetworkNode> nodes, bool isCan)
        {
            List<XElement> connectors = cluster.Descendants(Ar4 + "COMMUNICATION-CONNECTOR-REF").Select(Resolve).ToList();
            List<XElement> triggerings = cluster.Descendants(Ar4 + "FRAME-TRIGGERINGS").Elements().ToList();

            foreach (XElement ecu in this.root.Descendants(Ar4 + "ECU-INSTANCE"))
            {
                if (!connectors.Any(c => IsIn(c, ecu)) && !triggerings.Any(t => FramePorts(t).Any(p => IsIn(p, ecu))))
                {
                    continue;
                }

                IList<IFrame> frames;
                if (isCan)
                {
                    var node = new CanNode { Name = Text(ecu, "SHORT-NAME"), Comment = Desc(ecu) };
                    frames = node.Frames;
                    nodes.Add(node);
                }
                else
                {
                    var node = new EthernetNode { Name = Text(ecu, "SHORT-NAME"), Comment = Desc(ecu) };
                    frames = node.Frames;
                    nodes.Add(node);
                }

                foreach (XElement triggering in triggerings)
                {
                    XElement frame = Ref(triggering, "FRAME-REF");
                    if (frame != null
                        && FramePorts(triggering).Any(p => IsIn(p, ecu) && Text(p, "COMMUNICATION-DIRECTION") == "OUT"))
                    {
                        // The triggering lies in FRAME-TRIGGERINGS of its physical channel.
                        frames.Add(isCan ? ReadCanFrame(triggering, frame) : ReadEthernetFrame(triggering.Parent.Parent, frame));
                    }
                }
            }
        }

        private CanFrame ReadCanFrame(XElement triggering, XElement frame)
        {
            uint id = (uint)ParseLong(Text(triggering, "IDENTIFIER") ?? "0");
            if (Text(triggering, "CAN-ADDRESSING-MODE") == "EXTENDED")
            {
                id |= 0x80000000u;
            }

            var canFrame = new CanFrame { Name = Text(frame, "SHORT-NAME"), Comment = Desc(frame), ID = id };
            foreach (XElement mapping in frame.Descendants(Ar4 + "PDU-TO-FRAME-MAPPING"))
            {
                XElement pdu = Ref(mapping, "PDU-REF");
                if (pdu != null)
                {
                    canFrame.MappedContainers.Add(new MappedContainer
                        {
                            Container = ReadPdu(pdu, EPduHeaderType.StandardCAN, 0, StartByte(mapping))
                        });
                }
            }
            return canFrame;
        }

        // The endpoints come from the socket connections of the channel that carry the frame's PDUs:
        // the bundle's server port is the origin, the connection's client port the target.
        private EthernetFrame ReadEthernetFrame(XElement channel, XElement frame)
        {
            var ethFrame = new EthernetFrame { Name = Text(frame, "SHORT-NAME"), Comment = Desc(frame) };
            foreach (XElement mapping in frame.Descendants(Ar4 + "PDU-TO-FRAME-MAPPING"))
            {
                XElement pdu = Ref(mapping, "PDU-REF");
                if (pdu == null)
                {
                    continue;
                }

                EPduHeaderType headerType = EPduHeaderType.NoHeader;
                uint headerId = 0;
                foreach (XElement bundle in channel.Descendants(Ar4 + "SOCKET-CONNECTION-BUNDLE"))
                {
                    foreach (XElement connection in bundle.Descendants(Ar4 + "SOCKET-CONNECTION"))
                    {
                        foreach (XElement ident in connection.Descendants(Ar4 + "SOCKET-CONNECTION-IPDU-IDENTIFIER"))
                        {
                            XElement pduTriggering = Ref(ident, "PDU-TRIGGERING-REF");
                            if (pduTriggering == null || Ref(pduTriggering, "I-PDU-REF") != pdu)
                            {
                                continue;
                            }

                            AddEndpoint(ethFrame.OrigEndpoints, Ref(bundle, "SERVER-PORT-REF"));
                            AddEndpoint(ethFrame.TargEndpoints, Ref(connection, "CLIENT-PORT-REF"));
                            string id = Text(ident, "HEADER-ID");
                            if (id != null)
                            {
                                headerType = EPduHeaderType.LongHeader;
                                headerId = (uint)ParseLong(id);
                            }
                        }
                    }
                }
                ethFrame.MappedContainers.Add(new MappedContainer { Container = ReadPdu(pdu, headerType, headerId, StartByte(mapping)) });
            }
            return ethFrame;
        }

        private void AddEndpoint(IList<SocketEndpoint> endpoints, XElement socketAddress)
        {
            XElement application = socketAddress?.Element(Ar4 + "APPLICATION-ENDPOINT");
            if (application == null)
            {
                return;
            }

            XElement networkEndpoint = Ref(application, "NETWORK-ENDPOINT-REF");
            XElement port = application.Descendants(Ar4 + "PORT-NUMBER").FirstOrDefault();
            var endpoint = new SocketEndpoint
                {
                    IpAddr = networkEndpoint?.Descendants(Ar4 + "IPV-4-ADDRESS").FirstOrDefault()?.Value.Trim(),
                    IpProtocol = application.Descendants(Ar4 + "UDP-TP").Any() ? ETransportProtocol.Udp
                                 : application.Descendants(Ar4 + "TCP-TP").Any() ? ETransportProtocol.Tcp
                                 : ETransportProtocol.Unknown,
                    Port = port == null ? 0 : (uint)ParseLong(port.Value)
                };

            if (!endpoints.Any(e => e.IpAddr == endpoint.IpAddr && e.Port == endpoint.Port && e.IpProtocol == endpoint.IpProtocol))
            {
                endpoints.Add(endpoint);
            }
        }

        private Pdu ReadPdu(XElement element, EPduHeaderType headerType, uint headerId, int offset)
        {
            var pdu = new Pdu
                {
                    Name = Text(element, "SHORT-NAME"),
                    Comment = Desc(element),
                    PduHeaderType = headerType,
                    HeaderId = headerId,
                    Offset = offset,
                    Bytecount = (uint)ParseLong(Text(element, "LENGTH") ?? "0")
                };

            // A secured PDU carries the signals of its authentic (payload) PDU.
            XElement content = element;
            if (element.Name == Ar4 + "SECURED-I-PDU")
            {
                pdu.Secured = true;
                content = PduOfTriggering(Ref(element, "PAYLOAD-REF")) ?? element;
            }

            if (content.Name == Ar4 + "CONTAINER-I-PDU")
            {
                pdu.PduType = EPduType.Container;
                string header = Text(content, "HEADER-TYPE");
                EPduHeaderType containedHeader = header == "LONG-HEADER" ? EPduHeaderType.LongHeader
                                                 : header == "SHORT-HEADER" ? EPduHeaderType.ShortHeader
                                                 : EPduHeaderType.NoHeader;
                foreach (XElement reference in content.Descendants(Ar4 + "CONTAINED-PDU-TRIGGERING-REF"))
                {
                    XElement contained = PduOfTriggering(Resolve(reference));
                    if (contained == null)
                    {
                        continue;
                    }

                    XElement props = contained.Element(Ar4 + "CONTAINED-I-PDU-PROPS");
                    string id = props == null ? null
                                : containedHeader == EPduHeaderType.LongHeader ? Text(props, "HEADER-ID-LONG-HEADER")
                                : containedHeader == EPduHeaderType.ShortHeader ? Text(props, "HEADER-ID-SHORT-HEADER")
                                : null;
                    string containedOffset = props == null ? null : Text(props, "OFFSET");
                    pdu.MappedContainers.Add(new MappedContainer
                        {
                            Container = ReadPdu(contained,
                                                containedHeader,
                                                id == null ? 0 : (uint)ParseLong(id),
                                                containedOffset == null ? -1 : (int)ParseLong(containedOffset))
                        });
                }
            }
            else if (content.Name == Ar4 + "MULTIPLEXED-I-PDU")
            {
                List<XElement> staticParts = content.Descendants(Ar4 + "STATIC-PART").ToList();
                pdu.PduType = staticParts.Count > 0 ? EPduType.Multiplexed_Static : EPduType.Multiplexed_Dynamic;

                string selectorName = pdu.Name + "_Selector";
                pdu.MultiplexorSignals.Add(new MappedSignal
                    {
                        Name = selectorName,
                        IsMotorola = Text(content, "SELECTOR-FIELD-BYTE-ORDER") == "MOST-SIGNIFICANT-BYTE-FIRST",
                        Startbit = (uint)ParseLong(Text(content, "SELECTOR-FIELD-START-POSITION") ?? "0"),
                        Signal = new Signal
                            {
                                Name = selectorName,
                                Bitcount = (uint)ParseLong(Text(content, "SELECTOR-FIELD-LENGTH") ?? "0")
                            }
                    });

                foreach (XElement part in staticParts)
                {
                    foreach (MappedSignal signal in ReadSignalMappings<MappedSignal>(Ref(part, "I-PDU-REF")))
                    {
                        pdu.MappedSignals.Add(signal);
                    }
                }
                foreach (XElement alternative in content.Descendants(Ar4 + "DYNAMIC-PART-ALTERNATIVE"))
                {
                    long code = ParseLong(Text(alternative, "SELECTOR-FIELD-CODE") ?? "0");
                    foreach (MultiplexedSignal signal in ReadSignalMappings<MultiplexedSignal>(Ref(alternative, "I-PDU-REF")))
                    {
                        signal.MultiplexorValueRanges.Add(new ValueRange { LowerBound = code, UpperBound = code });
                        pdu.MultiplexedSignals.Add(signal);
                    }
                }
            }
            else
            {
                pdu.PduType = EPduType.Simple;
                foreach (MappedSignal signal in ReadSignalMappings<MappedSignal>(content))
                {
                    pdu.MappedSignals.Add(signal);
                }
            }
            return pdu;
        }

        private XElement PduOfTriggering(XElement pduTriggering)
        {
            return pduTriggering == null ? null : Ref(pduTriggering, "I-PDU-REF");
        }

        // The I-SIGNAL-TO-I-PDU-MAPPINGs of a PDU that place an I-SIGNAL (signal group mappings have none).
        private IEnumerable<T> ReadSignalMappings<T>(XElement pdu) where T : MappedSignal, new()
        {
            if (pdu == null)
            {
                yield break;
            }

            foreach (XElement mapping in pdu.Descendants(Ar4 + "I-SIGNAL-TO-I-PDU-MAPPING"))
            {
                XElement iSignal = Ref(mapping, "I-SIGNAL-REF");
                if (iSignal == null)
                {
                    continue;
                }

                Signal signal = ReadSignal(iSignal);
                yield return new T
                    {
                        Name = signal.Name,
                        Comment = Desc(iSignal) ?? string.Empty,
                        IsMotorola = Text(mapping, "PACKING-BYTE-ORDER") == "MOST-SIGNIFICANT-BYTE-FIRST",
                        Startbit = (uint)ParseLong(Text(mapping, "START-POSITION") ?? "0"),
                        Signal = signal
                    };
            }
        }

        // The compu method is referenced in the I-SIGNAL's network representation, else in its SYSTEM-SIGNAL.
        private Signal ReadSignal(XElement iSignal)
        {
            if (this.signals.TryGetValue(iSignal, out Signal signal))
            {
                return signal;
            }

            uint length = (uint)ParseLong(Text(iSignal, "LENGTH") ?? "0");
            signal = new Signal
                {
                    Name = Text(iSignal, "SHORT-NAME"),
                    Bitcount = length,
                    ArrayLength = Text(iSignal, "I-SIGNAL-TYPE") == "ARRAY" ? (int)((length + 7) / 8) : 0
                };

            XElement compuMethod = Resolve(iSignal.Descendants(Ar4 + "COMPU-METHOD-REF").FirstOrDefault());
            if (compuMethod == null)
            {
                XElement systemSignal = Ref(iSignal, "SYSTEM-SIGNAL-REF");
                compuMethod = Resolve(systemSignal?.Descendants(Ar4 + "COMPU-METHOD-REF").FirstOrDefault());
            }
            if (compuMethod != null)
            {
                ReadCompuMethod(compuMethod, signal.Conversion);
            }

            this.signals.Add(iSignal, signal);
            return signal;
        }

        // COMPU-SCALEs of COMPU-INTERNAL-TO-PHYS: rational coefficients (phys = (n0 + n1 * raw) / d0) or a text (COMPU-CONST/VT).
        private static void ReadCompuMethod(XElement compuMethod, SignalConversion conversion)
        {
            XElement toPhys = compuMethod.Element(Ar4 + "COMPU-INTERNAL-TO-PHYS");
            if (toPhys == null)
            {
                return;
            }

            foreach (XElement scale in toPhys.Descendants(Ar4 + "COMPU-SCALE"))
            {
                XElement coeffs = scale.Element(Ar4 + "COMPU-RATIONAL-COEFFS");
                XElement text = scale.Element(Ar4 + "COMPU-CONST")?.Element(Ar4 + "VT");
                if (coeffs != null)
                {
                    List<double> numerator = coeffs.Element(Ar4 + "COMPU-NUMERATOR")?.Elements(Ar4 + "V")
                                                   .Select(v => ParseDouble(v.Value)).ToList()
                                             ?? new List<double>();
                    XElement denominator = coeffs.Element(Ar4 + "COMPU-DENOMINATOR")?.Element(Ar4 + "V");
                    double divisor = denominator == null ? 1.0d : ParseDouble(denominator.Value);
                    conversion.LinearEncodingManager.Encodings.Add(new LinearEncoding
                        {
                            Offset = numerator.Count > 0 ? numerator[0] / divisor : 0.0d,
                            Factor = numerator.Count > 1 ? numerator[1] / divisor : 0.0d
                        });
                }
                else if (text != null)
                {
                    string lower = Text(scale, "LOWER-LIMIT");
                    string upper = Text(scale, "UPPER-LIMIT") ?? lower;
                    if (lower == null)
                    {
                        continue;
                    }

                    bool areLongs = TryParseLong(lower, out long lowerLong) & TryParseLong(upper, out long upperLong);
                    conversion.TextualEncodingManager.Encodings.Add(new TextualEncoding
                        {
                            AreBoundsDouble = !areLongs,
                            LowerBound = lowerLong,
                            UpperBound = upperLong,
                            LowerBoundDouble = ParseDouble(lower),
                            UpperBoundDouble = ParseDouble(upper),
                            Text = text.Value.Trim()
                        });
                }
            }
        }

        private void IndexShortNames(XElement parent, string path)
        {
            foreach (XElement child in parent.Elements())
            {
                string childPath = path;
                XElement shortName = child.Element(Ar4 + "SHORT-NAME");
                if (shortName != null)
                {
                    childPath = path + "/" + shortName.Value.Trim();
                    this.byPath.TryAdd(childPath, child);
                }
                IndexShortNames(child, childPath);
            }
        }

        // The element an absolute reference points to; null where there is no reference.
        private XElement Resolve(XElement reference)
        {
            if (reference == null)
            {
                return null;
            }
            if (!this.byPath.TryGetValue(reference.Value.Trim(), out XElement target))
            {
                throw new InvalidDataException($"ARXML: {reference.Name.LocalName} '{reference.Value.Trim()}' names no element of the file.");
            }
            return target;
        }

        private XElement Ref(XElement element, string referenceName)
        {
            return Resolve(element.Element(Ar4 + referenceName));
        }

        private IEnumerable<XElement> FramePorts(XElement triggering)
        {
            return triggering.Descendants(Ar4 + "FRAME-PORT-REF").Select(Resolve);
        }

        private static bool IsIn(XElement element, XElement ancestor)
        {
            return element.AncestorsAndSelf().Contains(ancestor);
        }

        private static int StartByte(XElement mapping)
        {
            return (int)(ParseLong(Text(mapping, "START-POSITION") ?? "0") / 8);
        }

        private static string Text(XElement element, string name)
        {
            return element.Element(Ar4 + name)?.Value.Trim();
        }

        private static string Desc(XElement element)
        {
            return element.Element(Ar4 + "DESC")?.Element(Ar4 + "L-2")?.Value.Trim();
        }

        // AUTOSAR integers may be written decimal, 0x hexadecimal or 0b binary.
        private static bool TryParseLong(string text, out long value)
        {
            text = text.Trim();
            try
            {
                if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    value = Convert.ToInt64(text.Substring(2), 16);
                    return true;
                }
                if (text.StartsWith("0b", StringComparison.OrdinalIgnoreCase))
                {
                    value = Convert.ToInt64(text.Substring(2), 2);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                value = 0;
                return false;
            }
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private static long ParseLong(string text)
        {
            if (!TryParseLong(text, out long value))
            {
                throw new InvalidDataException($"ARXML: '{text}' is no integer.");
            }
            return value;
        }

        private static double ParseDouble(string text)
        {
            text = text.Trim();
            if (text == "INF" || text == "-INF")
            {
                return text[0] == '-' ? double.NegativeInfinity : double.PositiveInfinity;
            }
            if (TryParseLong(text, out long value))
            {
                return value;
            }
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                throw new InvalidDataException($"ARXML: '{text}' is no number.");
            }
            return number;
        }
    }
}
