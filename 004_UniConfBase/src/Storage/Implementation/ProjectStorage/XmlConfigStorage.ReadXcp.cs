/*
 * Turns the XCP, CCP and send-group parts of a saved project XML into model objects, and fills
 * unset CCP transport timing from a CAN interface. Most readers follow one pattern. A Read method
 * creates the object, a matching ReadAttributes overload copies XML attributes into its
 * properties, and a child named Source, when present, is read into a second object of the same
 * type that goes into the Source property. The static readers work only on the node they are
 * given. The instance readers share dictionaries on the storage object: DAQ lists look rasters up
 * in xcpRaster by number, which must be filled first, and XCP variables record raster ids in
 * xcpVariableToRasterId and xcpVarToRasterIdList rather than linking rasters directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

using log4net;

using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;

using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;


using DE.Velmerix.UniConf.Base.Model.SendGroups;


namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    public partial class XmlConfigStorage : XmlBasicStorage, IConfigStorage, IStorage
    {
        #region Static methods
        /// <summary>
        /// Read the range nodes into the output entries.
        /// </summary>
        /// <param name="ranges">Collection of range nodes.</param>
        /// <param name="entries">Output entries receiving the ranges.</param>
        private static void ReadRanges(XmlNodeList ranges, OutputEntries entries)
        {
            // Only children named Range are read, and a null result from ReadRange is dropped
            // rather than added, so Ranges can end up with fewer entries than the list has nodes.
            foreach (XmlNode node in ranges)
            {
                if (node.Name == "Range")
                {
                    NumberRange range = ReadRange(node);
                    if (range != null)
                    {
                        entries.Ranges.Add(range);
                    }
                }
            }
        }

        /// <summary>
        /// Fills one AddressMapping from the destination, size and source attributes, all read as
        /// 64-bit unsigned values; used for both the mapping node and its Source child.
        /// </summary>
        private static void ReadAttributes(AddressMapping result, XmlNode node)
        {
            result.DestinationAddress = GetULongAttribute(node, "destination");
            result.Length = GetULongAttribute(node, "size");
            result.SourceAddress = GetULongAttribute(node, "source");
        }

        private static void ReadAttributes(XcpRaster raster, XmlNode node)
        {
            // The (byte) casts in this method keep only the low eight bits in the default
            // unchecked context, so a maxDaq of 300 would be stored as 44.
            raster.Consistency = (Consistency)GetUnsignedAttribute(node, "consistency");
            // The raster's list type comes from the signed attribute type, while a DAQ list reads
            // its list type from the unsigned attribute list.
            raster.ListType = (XcpDaqListType)GetSignedAttribute(node, "type");
            raster.MaxDaqList = (byte)GetUnsignedAttribute(node, "maxDaq");
            raster.Name = GetAttribute(node, "name");
            raster.Number = GetUnsignedAttribute(node, "number");
            raster.Priority = (byte)GetUnsignedAttribute(node, "priority");
            raster.ShortName = GetAttribute(node, "shortName");
            raster.Cycle = GetUnsignedAttribute(node, "cycleTime");
            raster.Unit = GetUnsignedAttribute(node, "unit");
            raster.UserDefined = GetBooleanAttribute(node, "user");

            // The packed-mode details are read only when pmode is true; otherwise those properties
            // keep whatever the raster already holds.
            raster.PackedModeSupported = GetBooleanAttribute(node, "pmode");
            if (raster.PackedModeSupported)
            {
                raster.PMisElementGrouped = GetBooleanAttribute(node, "pmelgr");
                raster.PMisTimestampOfFirstSample = GetBooleanAttribute(node, "pmtsfirst");
                raster.PMisPackedModeMandatory = GetBooleanAttribute(node, "pmmandt");
                raster.PMSampleCount = GetUnsignedAttribute(node, "pmscnt");

                // pmaltsc is a comma-separated list parsed with the invariant culture, so "1,2,4"
                // becomes {1, 2, 4}; an empty string leaves the alternatives unchanged, while an
                // empty entry such as "1,,4" makes uint.Parse throw a FormatException.
                string sampleCounts = GetAttribute(node, "pmaltsc");
                if (sampleCounts.Length > 0)
                {
                    raster.PMalternativeSampleCounts = Array.ConvertAll(sampleCounts.Split(','),
                        count => uint.Parse(count, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Copies the attributes shared by every signal kind through the ISignal interface, so it
        /// works for any implementation.
        /// </summary>
        private static void ReadSignalCommons(ISignal signal, XmlNode node)
        {
            signal.Comment = GetAttribute(node, "comment");
            signal.Identifier = GetUnsignedAttribute(node, "id");
            signal.Name = GetAttribute(node, "name");
            signal.SourceDescriptor = GetAttribute(node, "sourceDescriptor");
        }

        /// <summary>
        /// Appends the id of each Raster child in document order; duplicate ids are kept and
        /// children with other names are ignored.
        /// </summary>
        private static void ReadXcpRasterReferences(Collection<uint> rasterIds, XmlNode node)
        {
            foreach (XmlNode subNode in node)
            {
                if (subNode.Name == "Raster")
                {
                    uint id = GetUnsignedAttribute(subNode, "id");
                    rasterIds.Add(id);
                }
            }
        }

        /// <summary>
        /// Builds the identification from the id1, id2 and id3 attributes only; the node's children
        /// are not looked at.
        /// </summary>
        private static XcpDeviceIdentification ReadIdentification(XmlNode node)
        {
            return new XcpDeviceIdentification()
            {
                IdentificationNo1 = GetUnsignedAttribute(node, "id1"),
                IdentificationNo2 = GetUnsignedAttribute(node, "id2"),
                IdentificationNo3 = GetUnsignedAttribute(node, "id3"),
            };
        }

        private static TransportLayer ReadTransportLayer(XmlNode node)
        {
            TransportLayer result = null;
            // The type attribute is compared with the short CLR type name, so the stored value
            // must be exactly XcpOnCan or XcpOnEthernet; any other value returns null before name
            // and tli are read.
            string type = GetAttribute(node, "type");
            if (type == typeof(XcpOnCan).Name)
            {
                XcpOnCan xcpOnCan = new XcpOnCan();
                // The Source child, if any, is read into a separate object of the same class and
                // stored as the layer's Source.
                XmlNode sourceNode = ReadSubnodesReturnSource(node);

                Read(xcpOnCan as XcpOnCan, node, sourceNode);

                result = xcpOnCan;
            }
            else if (type == typeof(XcpOnEthernet).Name)
            {
                XcpOnEthernet xcpOnEthernet = new XcpOnEthernet();
                XmlNode sourceNode = ReadSubnodesReturnSource(node);

                Read(xcpOnEthernet as XcpOnEthernet, node, sourceNode);

                result = xcpOnEthernet;
            }
            else // other types are not defined yet.
            {
                return result;
            }

            // Reached only for a known type, so result is not null here.
            result.Name = GetAttribute(node, "name");
            result.TransportLayerInstance = GetAttribute(node, "tli");

            return result;
        }

        private static XmlNode ReadSubnodesReturnSource(XmlNode node)
        {
            return FindSubNode(node, "Source");
        }

        /// <summary>
        /// Scans all children without stopping, so when several children share the name the last
        /// one wins; null means no child matched.
        /// </summary>
        private static XmlNode FindSubNode(XmlNode node, string name)
        {
            XmlNode result = null;
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == name)
                {
                    result = subNode;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the Ethernet settings from node and, when a Source node was found, a second
        /// XcpOnEthernet from it; a null source leaves ethernet.Source untouched.
        /// </summary>
        private static void Read(XcpOnEthernet ethernet, XmlNode node, XmlNode source)
        {
            ReadAttributes(ethernet, node);

            if (source != null)
            {
                XcpOnEthernet sourceEthernet = new XcpOnEthernet();
                ReadAttributes(sourceEthernet, source);
                ethernet.Source = sourceEthernet;
            }
        }

        private static void ReadAttributes(XcpOnEthernet result, XmlNode node)
        {
            result.Host = GetAttribute(node, "host");
            result.Port = GetUnsignedAttribute(node, "port");
            // palign falls back to 0 when missing, through the getter overload that takes a
            // default.
            result.PacketAlignment = GetAttribute(node, "palign", 0u);
            result.Tcp = GetBooleanAttribute(node, "tcp");
            result.Version = GetVersionAttribute(node, "version");
        }

        /// <summary>
        /// Both the main node and the Source node go through the full CAN reader, so the source
        /// copy also gets its own DAQ and event CAN id presets.
        /// </summary>
        private static void Read(XcpOnCan can, XmlNode node, XmlNode source)
        {
            Read(can as XcpOnCan, node);

            if (source != null)
            {
                XcpOnCan sourceCan = new XcpOnCan();
                Read(sourceCan as XcpOnCan, source);
                can.Source = sourceCan;
            }
        }

        private static void Read(XcpOnCan can, XmlNode node)
        {
            ReadAttributes(can, node);

            // DaqCanIdDict maps DAQ list numbers to CAN settings; when two DaqCanId entries share
            // a daqId, the first is kept and later ones are skipped instead of throwing from Add.
            XmlNode specialIdNode = FindSubNode(node, "DaqCanIdDict");
            if (specialIdNode != null)
            {
                foreach (XmlNode subNode in specialIdNode.ChildNodes)
                {
                    if (subNode.Name == "DaqCanId")
                    {
                        uint id = GetUnsignedAttribute(subNode, "daqId");
                        DaqListCanSettings entry = new DaqListCanSettings();
                        ReadAttributes(entry, subNode);
                        if (!can.DaqListCanIdPreset.ContainsKey(id))
                        {
                            can.DaqListCanIdPreset.Add(id, entry);
                        }
                    }
                }
            }

            // The event presets follow the same rule keyed by evtId; FindSubNode again picks the
            // last EvtCanIdDict if there are several.
            specialIdNode = FindSubNode(node, "EvtCanIdDict");
            if (specialIdNode != null)
            {
                foreach (XmlNode subNode in specialIdNode.ChildNodes)
                {
                    if (subNode.Name == "EvtCanId")
                    {
                        uint id = GetUnsignedAttribute(subNode, "evtId");
                        DaqListCanSettings entry = new DaqListCanSettings();
                        ReadAttributes(entry, subNode);
                        if (!can.EventCanIdPreset.ContainsKey(id))
                        {
                            can.EventCanIdPreset.Add(id, entry);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Each attribute is applied only when present, so a node may omit any setting and the
        /// object keeps the value it already had for it.
        /// </summary>
        private static void ReadAttributes(XcpOnCan result, XmlNode node)
        {
            if (node.Attributes["baudrate"] != null)
            {
                result.Baudrate = GetUnsignedAttribute(node, "baudrate");
            }

            if (node.Attributes["broadcast"] != null)
            {
                result.BroadcastId = GetUnsignedAttribute(node, "broadcast");
            }

            if (node.Attributes["btlCycles"] != null)
            {
                result.BtlCycles = (byte)GetUnsignedAttribute(node, "btlCycles");
            }

            if (node.Attributes["master"] != null)
            {
                result.MasterId = GetUnsignedAttribute(node, "master");
            }

            if (node.Attributes["samplePoint"] != null)
            {
                result.SamplePoint = (byte)GetUnsignedAttribute(node, "samplePoint");
            }

            if (node.Attributes["samplesPerBit"] != null)
            {
                result.SampleRate = (byte)GetUnsignedAttribute(node, "samplesPerBit");
            }

            if (node.Attributes["sjw"] != null)
            {
                result.Sjw = (byte)GetUnsignedAttribute(node, "sjw");
            }

            if (node.Attributes["slave"] != null)
            {
                result.SlaveId = GetUnsignedAttribute(node, "slave");
            }

            if (node.Attributes["maxDlc"] != null)
            {
                result.MaxDlcRequired = GetBooleanAttribute(node, "maxDlc");
            }

            if (node.Attributes["maxBl"] != null)
            {
                result.MaxBusLoad = GetUnsignedAttribute(node, "maxBl");
            }

            // canFd is read before canFdBrs because bit-rate switching is stored as true only when
            // the CAN FD flag is also true: canFd="false" with canFdBrs="true" gives false. If
            // canFd is absent, the HasCanFd value already on the object decides.
            if (node.Attributes?["canFd"] != null)
            {
                result.HasCanFd = GetAttribute(node, "canFd",false);
            }

            if (node.Attributes?["canFdBrs"] != null)
            {
                result.CFD_Brs = GetAttribute(node, "canFdBrs", false) && result.HasCanFd;
            }

            if (node.Attributes["maxDlcFd"] != null)
            {
                result.CFD_MaxDlc = GetUnsignedAttribute(node, "maxDlcFd");
            }

            if (node.Attributes["baudrateFd"] != null)
            {
                result.CFD_Baudrate = GetUnsignedAttribute(node, "baudrateFd");
            }

            if (node.Attributes["samplePointFd"] != null)
            {
                // samplePointFd is read through the getter with a default of 0 and then narrowed
                // to a byte.
                result.CFD_SamplePoint = (byte)GetAttribute(node, "samplePointFd", 0);
            }

            if (node.Attributes["ssp"] != null)
            {
                result.CFD_SecondarySamplePoint = GetUnsignedAttribute(node, "ssp");
            }

            if (node.Attributes["btlCyclesFd"] != null)
            {
                result.CFD_BtlCycles = (byte)GetUnsignedAttribute(node, "btlCyclesFd");
            }

            if (node.Attributes["sjwFd"] != null)
            {
                result.CFD_Sjw = (byte)GetUnsignedAttribute(node, "sjwFd");
            }

            if (node.Attributes["maxDlcReqFd"] != null)
            {
                result.CFD_MaxDlcRequired = GetAttribute(node, "maxDlcReqFd", false);
            }

            if (node.Attributes["tdcFd"] != null)
            {
                result.CFD_TdcOn = GetAttribute(node, "tdcFd", false);
            }

            // version is read whether or not the attribute is present, unlike every setting above.
            result.Version = GetVersionAttribute(node, "version");
        }

        /// <summary>
        /// Reads each Segment child in document order and skips a null result; children with other
        /// names are ignored.
        /// </summary>
        private static void ReadSegments(IList<Segment> segments, XmlNode node)
        {
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Segment")
                {
                    Segment segment = ReadSegment(subNode);
                    if (segment != null)
                    {
                        segments.Add(segment);
                    }
                }
            }
        }
        
        /// <summary>
        /// All four values are narrowed to bytes, so larger attribute values lose their upper bits.
        /// </summary>
        private static void ReadAttributes(Segment result, XmlNode node)
        {
            result.AddressExtension = (byte)GetUnsignedAttribute(node, "addressExtension");
            result.Compression = (byte)GetUnsignedAttribute(node, "compression");
            result.Encryption = (byte)GetUnsignedAttribute(node, "encryption");
            result.Number = (byte)GetUnsignedAttribute(node, "number");
        }

        /// <summary>
        /// Collects each Page child into pages in document order, skipping null results.
        /// </summary>
        private static void ReadPages(IList<SegmentPage> pages, XmlNode node)
        {
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Page")
                {
                    SegmentPage page = ReadPage(subNode);
                    if (page != null)
                    {
                        pages.Add(page);
                    }
                }
            }
        }

        /// <summary>
        /// When several Source children exist, each one replaces the previous, so the last one
        /// wins.
        /// </summary>
        private static SegmentPage ReadPage(XmlNode node)
        {
            SegmentPage result = new SegmentPage();

            ReadAttributes(result, node);

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Source")
                {
                    result.Source = new SegmentPage();
                    ReadAttributes(result.Source, subNode);
                }
            }

            return result;
        }

        /// <summary>
        /// access, readAccess and writeAccess are cast straight to AccessType, so any stored number
        /// is accepted even without a matching enum member.
        /// </summary>
        private static void ReadAttributes(SegmentPage page, XmlNode node)
        {
            page.AccessType = (AccessType)GetUnsignedAttribute(node, "access");
            page.InitSegment = (byte)GetUnsignedAttribute(node, "init");
            page.Number = (byte)GetUnsignedAttribute(node, "number");
            page.ReadAccess = (AccessType)GetUnsignedAttribute(node, "readAccess");
            page.WriteAccess = (AccessType)GetUnsignedAttribute(node, "writeAccess");
        }

        /// <summary>
        /// Same pattern as ReadPage: attributes first, then the last Source child becomes the
        /// source mapping.
        /// </summary>
        private static AddressMapping ReadAddressMapping(XmlNode node)
        {
            AddressMapping result = new AddressMapping();

            ReadAttributes(result, node);

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Source")
                {
                    result.Source = new AddressMapping();
                    ReadAttributes(result.Source, subNode);
                }
            }

            return result;
        }

        private static Checksum ReadChecksum(XmlNode node)
        {
            Checksum result = new Checksum();

            ReadAttributes(result, node);

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Source")
                {
                    result.Source = new Checksum();
                    ReadAttributes(result.Source, subNode);
                    break; //There's only one source node allowed
                        // => break after reading the source node
                }
            }

            return result;
        }

        /// <summary>
        /// size is read as 64-bit here, unlike the byte-sized block size of XcpCommunication.
        /// </summary>
        private static void ReadAttributes(Checksum sum,XmlNode node)
        {
            sum.ChecksumType = (ChecksumType)GetUnsignedAttribute(node, "type");
            sum.ExternalFunction = GetAttribute(node, "function");
            sum.MaxBlockSize = GetULongAttribute(node, "size");
        }
        
        /// <summary>
        /// Reads the block-transfer settings, then the last Source child, if any, into a separate
        /// XcpCommunication.
        /// </summary>
        private static XcpCommunication ReadCommunication(XmlNode node)
        {
            XcpCommunication result = new XcpCommunication();

            ReadAttributes(result, node);

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Source")
                {
                    result.Source = new XcpCommunication();
                    ReadAttributes(result.Source, subNode);
                }
            }

            return result;
        }

        private static void ReadAttributes(XcpCommunication com, XmlNode node)
        {
            com.BlockMode = GetBooleanAttribute(node, "blockMode");
            com.MasterBlockSupported = GetBooleanAttribute(node, "masterBlock");
            // size, delay and queueSize are narrowed to bytes.
            com.MaxBlockSize = (byte)GetUnsignedAttribute(node, "size");
            com.MinSeparationTime = (byte)GetUnsignedAttribute(node, "delay");
            com.InterleavedQueueSize = (byte)GetUnsignedAttribute(node, "queueSize");
            com.SlaveBlockSupported = GetBooleanAttribute(node, "slaveBlock");
        }

        /// <summary>
        /// Each command is narrowed to a byte before being stored in the uint collection, so a
        /// value of 256 is stored as 0.
        /// </summary>
        private static void ReadCommands(Collection<uint> commands, XmlNode node)
        {
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Command")
                {
                    byte value = (byte)GetUnsignedAttribute(subNode, "command");
                    commands.Add(value);
                }
            }
        }

        /// <summary>
        /// Same attribute-then-Source pattern as the other readers; ticks stays a full uint while
        /// size is a byte.
        /// </summary>
        private static XcpTimestamp ReadTimestamp(XmlNode node)
        {
            XcpTimestamp result = new XcpTimestamp();
            ReadAttributes(result, node);

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Source")
                {
                    result.Source = new XcpTimestamp();
                    ReadAttributes(result.Source, subNode);
                }
            }

            return result;
        }

        private static void ReadAttributes(XcpTimestamp result, XmlNode node)
        {
            result.Fixed = GetBooleanAttribute(node, "fixed");
            result.Resolution = (TimestampResolution)GetUnsignedAttribute(node, "resolution");
            result.Size = (byte)GetUnsignedAttribute(node, "size");
            result.Ticks = GetUnsignedAttribute(node, "ticks");
        }

        private static XcpStimulation ReadStimulation(XmlNode node)
        {
            XcpStimulation result = new XcpStimulation();
            ReadAttributes(result, node);

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Source")
                {
                    result.Source = new XcpStimulation();
                    ReadAttributes(result.Source, subNode);
                    break; //There's only one source node allowed
                        // => break after reading the source node
                }
            }

            return result;
        }

        /// <summary>
        /// The stimulation attribute maps to BitStimulationSupported; granularity and entry size
        /// are narrowed to bytes.
        /// </summary>
        private static void ReadAttributes(XcpStimulation result, XmlNode node)
        {
            result.BitStimulationSupported = GetBooleanAttribute(node, "stimulation");
            result.EntrySizeGranularity = (byte)GetUnsignedAttribute(node, "entrySizeGranularity");
            result.MaxEntrySize = (byte)GetUnsignedAttribute(node, "maxEntrySize");
        }

        /// <summary>
        /// Only the DaqListCanSettings type name is recognised; any other type attribute yields
        /// null.
        /// </summary>
        private static DaqListTransport ReadTransportSettings(XmlNode node)
        {
            DaqListTransport result = null;

            string type = GetAttribute(node, "type");
            if (type == typeof(DaqListCanSettings).Name)
            {
                result = ReadCanTransportSettings(node);
            }

            return result;
        }

        /// <summary>
        /// Returns the base type so it fits ReadTransportSettings; the Source is created as
        /// DaqListCanSettings, so the as cast below always succeeds.
        /// </summary>
        private static DaqListTransport ReadCanTransportSettings(XmlNode node)
        {
            DaqListCanSettings result = new DaqListCanSettings();
            ReadAttributes(result, node);

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Source")
                {
                    result.Source = new DaqListCanSettings();
                    ReadAttributes(result.Source as DaqListCanSettings, subNode);
                }
            }

            return result;
        }

        /// <summary>
        /// Also used for the DaqCanId and EvtCanId preset entries of the CAN transport layer.
        /// </summary>
        private static void ReadAttributes(DaqListCanSettings can, XmlNode node)
        {
            can.CanId = GetUnsignedAttribute(node, "canId");
            can.DefaultCanId = GetBooleanAttribute(node, "defaultCanId");
            can.VariableCanId = GetBooleanAttribute(node, "canIdVariable");
        }
        
        /// <summary>
        /// Flat read of the DAQ capabilities with no child nodes; enums are cast straight from the
        /// stored numbers, and MinDaq is narrowed to a byte while MaxDaq stays a uint.
        /// </summary>
        private static void ReadAttributes(XcpDaq daq, XmlNode node)
        {
            daq.AddressExtension = (AddressExtensionType)GetUnsignedAttribute(node, "addressExtension");
            daq.Alternating = GetBooleanAttribute(node, "alternating");
            daq.Dynamic = GetBooleanAttribute(node, "dynamic");
            daq.EntrySizeGranularity = (byte)GetUnsignedAttribute(node, "entrySizeGranularity");
            daq.IdentificationField = (IdentificationFieldType)GetUnsignedAttribute(node, "idField");
            daq.MaxDaq = GetUnsignedAttribute(node, "maxDaq");
            daq.MaxEventChannels = GetUnsignedAttribute(node, "events");
            daq.MaxOdtEntrySize = (byte)GetUnsignedAttribute(node, "maxOdtEntrySize");
            daq.MinDaq = (byte)GetUnsignedAttribute(node, "minDaq");
            daq.Optimisation = (OptimisationType)GetUnsignedAttribute(node, "optimisation");
            daq.OverloadIndication = (OverloadIndicationType)GetUnsignedAttribute(node, "overload");
            daq.PidOffSupported = GetBooleanAttribute(node, "pidOff");
            daq.PrescalerSupported = GetBooleanAttribute(node, "prescaler");
            daq.ResumeSupported = GetBooleanAttribute(node, "resume");
            daq.StoreSupported = GetBooleanAttribute(node, "store");
        }
        
        /// <summary>
        /// Dispatches on child names. The mapping child is matched in lower case while the others
        /// are capitalised, so a child spelled Mapping is ignored. A repeated mapping, checksum or
        /// source replaces the earlier one, while pages accumulate.
        /// </summary>
        private static Segment ReadSegment(XmlNode node)
        {
            Segment result = new Segment();

            ReadAttributes(result, node);

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "mapping")
                {
                    result.AddressMapping = ReadAddressMapping(subNode);
                }
                else if (subNode.Name == "Checksum")
                {
                    result.Checksum = ReadChecksum(subNode);
                }
                else if (subNode.Name == "Pages")
                {
                    ReadPages(result.Pages, subNode);
                }
                else if (subNode.Name == "Source")
                {
                    // The Source segment gets only the attributes; a mapping, checksum or pages
                    // inside it are not read.
                    result.Source = new Segment();
                    ReadAttributes(result.Source, subNode);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Copies CAN timing from the device's first interface into the CCP transport, but only for
        /// settings the transport leaves null and the interface actually has (non-zero or true). A
        /// null Baudrate with a BitRate of 500000 becomes 500000, while an existing Baudrate of
        /// 250000 is kept.
        /// </summary>
        private static void CanInterfaceToCcp(CcpDevice ccpDevice)
        {
            CcpLayer ccpTransport = ccpDevice.Transport as CcpLayer;
            Can interfaceCan = ccpDevice.Interfaces[0] as Can;

            // Either cast yields null when the first interface is not CAN or the transport is not
            // a CcpLayer; then nothing is changed.
            if (interfaceCan != null && ccpTransport != null)
            {
                if (!ccpTransport.Baudrate.HasValue && interfaceCan.BitRate != 0)
                {
                    ccpTransport.Baudrate = interfaceCan.BitRate;
                }

                if (!ccpTransport.SamplePoint.HasValue && interfaceCan.SamplePoint != 0)
                {
                    ccpTransport.SamplePoint = (byte)interfaceCan.SamplePoint;
                }

                // Inside this branch TripleSample is true, so the value written is 3.
                if (!ccpTransport.SampleRate.HasValue && interfaceCan.TripleSample)
                {
                    ccpTransport.SampleRate = (byte)(interfaceCan.TripleSample ? 3 : 1);
                }

                if (!ccpTransport.Sjw.HasValue && interfaceCan.Sjw != 0)
                {
                    ccpTransport.Sjw = (byte)interfaceCan.Sjw;
                }
            }
        }
        
        #endregion

        #region Xml nodes

        /// <summary>
        /// An instance method because it resolves the raster number through xcpRaster; an unknown
        /// number leaves ActiveRaster as it was.
        /// </summary>
        private void ReadAttributes(XcpDaqList list, XmlNode node)
        {
            if (node.Attributes["raster"] != null)
            {
                uint value = GetUnsignedAttribute(node, "raster");
                if (xcpRaster.ContainsKey(value))
                {
                    list.ActiveRaster = xcpRaster[value];
                }
            }

            list.AlternatingTransfer = GetBooleanAttribute(node, "alternating");
            list.UseResume = GetBooleanAttribute(node, "resume");
            list.AutoStart = GetBooleanAttribute(node, "autoStart");
            list.DisableIdentification = GetBooleanAttribute(node, "pidOff");
            list.FixedEvent = GetBooleanAttribute(node, "fixedEvent");
            // firstPid is optional, so a missing attribute keeps the list's existing FirstPid.
            if (node.Attributes["firstPid"] != null)
            {
                list.FirstPid = (byte)GetUnsignedAttribute(node, "firstPid");
            }
            list.ListType = (XcpDaqListType)GetUnsignedAttribute(node, "list");
            list.Name = GetAttribute(node, "name");
            list.Number = GetUnsignedAttribute(node, "number");
            list.MaxOdtEntries = (byte)GetUnsignedAttribute(node, "maxOdtEntries");
            list.Predefined = GetBooleanAttribute(node, "predefined");
            list.Prescaler = (byte)GetUnsignedAttribute(node, "prescaler");
            list.Priority = (byte)GetUnsignedAttribute(node, "priority");
            list.Size = (byte)GetUnsignedAttribute(node, "size");
            list.StimulationMode = GetBooleanAttribute(node, "stimulation");
            list.Timestamp = GetBooleanAttribute(node, "timestamp");
            list.UserDefined = GetBooleanAttribute(node, "user");
            list.PackedModeSupported = GetBooleanAttribute(node, "pmode");
        }

        /// <summary>
        /// Common measurement fields are read first by ReadMeasurementBase. Raster references are
        /// not resolved here but recorded against the new variable object: the single raster
        /// attribute goes into xcpVariableToRasterId and each RasterList child into
        /// xcpVarToRasterIdList.
        /// </summary>
        private ISignal ReadXcpSignal(XmlNode node)
        {
            XcpVariable result = new XcpVariable();

            ReadMeasurementBase(node, result);

            result.Address = GetUnsignedAttribute(node, "address");
            result.AddressExtension = (byte)GetUnsignedAttribute(node, "addressExtension");
            result.BitOffset = (byte)GetUnsignedAttribute(node, "dataOffset");
            if (node.Attributes["raster"] != null)
            {
                uint value = GetUnsignedAttribute(node, "raster");
                xcpVariableToRasterId.Add(result, value);
            }
            result.Number = GetUnsignedAttribute(node, "number");
            result.Predefined = GetBooleanAttribute(node, "predefined");

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "RasterList")
                {
                    Collection<uint> list = new Collection<uint>();
                    ReadXcpRasterReferences(list, subNode);
                    xcpVarToRasterIdList.Add(result, list);
                }
            }

            return result;
        }

        /// <summary>
        /// Only OutEntriesList children are read; ReadOutEntries adds their entries to the new
        /// group.
        /// </summary>
        private SignalSendGroup ReadSignalSendGroup(XmlNode node)
        {
            SignalSendGroup result = new SignalSendGroup();

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "OutEntriesList")
                {
                    ReadOutEntries(subNode, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads every node passed in without checking its name, then clears moduleSignals and sets
        /// it to null, so anything that uses that field has to run before this returns.
        /// </summary>
        private void ReadModules(XmlNodeList modules)
        {
            foreach (XmlNode subNode in modules)
            {
                ReadModule(subNode);
            }

            moduleSignals.Clear();
            moduleSignals = null;
        }

        #endregion
    }
}
