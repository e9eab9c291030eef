/*
 * Reads XCP and J1939 measurement devices from XML elements into model objects for the
 * XmlConfigStorage class. ReadXcpDevice first applies the attributes shared by all protocol
 * devices, then dispatches each child element to a reader, but holds back the DAQ element until
 * the protocol layer has been read, because an XcpDaq is built against it. Numeric ids in the XML
 * are resolved through dictionaries held by the class (interfaces, deviceModule, idSegment,
 * signals), so the objects they point to must already be present when these methods run. Raster
 * and DAQ list ids are recorded in xcpRaster and xcpDaqLists while reading, and xcpRaster is
 * emptied after each DAQ. ReadJ1939Device builds an EcuDevice whose parameter groups reuse
 * Parameter objects already stored in signals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    partial class XmlConfigStorage
    {
        /// <summary>
        /// Builds an XcpDevice from its element; deviceId selects the owning module, and 0 means
        /// the device is not attached to any module.
        /// </summary>
        private IMeasureDevice ReadXcpDevice(XmlNode node, uint deviceId)
        {
            XcpDevice device = new XcpDevice();
            ReadProtocolDevice(node, device);
            device.Comment = GetAttribute(node, "comment");
            device.ConfigId = (ushort)GetUnsignedAttribute(node, "configId");
            device.ConnectionMode = (byte)GetUnsignedAttribute(node, "connectionMode");
            device.Resume = GetBooleanAttribute(node, "resume");
            device.Retries = GetUnsignedAttribute(node, "retries");
            device.StoreConfiguration = GetBooleanAttribute(node, "store");

            // Protocol Layer currently needs to be read before creating Daq for correct linkage
            // -> protocol layer not yet quaranteed to have been read during Daq parsing.
            XmlNode daqNode = null; // this is because initializing with "new Xcp.XcpDaq(Protocol)" will crash, as protocol is yet not initialized
            // Children are handled in document order and unknown element names are ignored; if
            // several DAQ elements appear, only the last one is kept for reading after the loop.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                // Compares against the simple name of the XcpDaq type, so the element must be
                // named exactly like that class.
                if (subNode.Name == typeof(DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp.XcpDaq).Name)
                {
                    daqNode = subNode;
                }
                else if (subNode.Name == "Identification")
                {
                    device.DeviceIdentification = ReadIdentification(subNode);
                }
                else if (subNode.Name == "Protocol")
                {
                    device.Protocol = ReadXcpProtocol(subNode);
                }
                else if (subNode.Name == "Segments")
                {
                    device.Segments = new List<Segment>();
                    ReadSegments(device.Segments, subNode);
                }
                else if (subNode.Name == "TransportLayer")
                {
                    device.Transport = ReadTransportLayer(subNode);
                }
                else if (subNode.Name == "TimeCorr")
                {
                    ReadTimeCorrelation(subNode, device);
                }
            }

            // An interface id with no entry in interfaces, including an absent attribute, leaves
            // SeparateInterface unset.
            uint interfaceId = GetUnsignedAttribute(node, "interface");
            if (interfaces.ContainsKey(interfaceId))
            {
                device.SeparateInterface = interfaces[interfaceId];
            }

            // Runs after the loop so device.Protocol is already filled when present; the direct
            // cast throws InvalidCastException if Protocol holds a different layer type, and
            // yields null if no protocol was read.
            if (daqNode != null)
            {
                device.Daq = ReadDaq(daqNode, (XcpProtocolLayer)device.Protocol);
            }

            // The link is made in both directions: the device points to its module and is added to
            // that module's Devices collection.
            if ((deviceId > 0) && (deviceModule != null))
            {
                device.Module = deviceModule[deviceId];
                device.Module.Devices.Add(device);
            }

            return device;
        }

        /// <summary>
        /// Fills the time correlation settings; every attribute has a default, so a sparse TimeCorr
        /// element still produces complete values.
        /// </summary>
        private void ReadTimeCorrelation(XmlNode node, XcpDevice device)
        {
            if (device == null)
            {
                return;
            }

            device.ExpectedSynch = (eXcpSyncState)GetAttribute(node, "ExpSyn", (int)eXcpSyncState.DontCare);
            device.ClusterId = GetAttribute(node, "ClusterId", 0u);
            device.TimeCorrLevel = (eXcpTimeCorrLevel)GetAttribute(node, "Level", (int)eXcpTimeCorrLevel.None);

            foreach (XmlNode subNode in node.ChildNodes)
            {
                // Only the first DevPar child is read; the return after it skips any later ones.
                if (subNode.Name == "DevPar")
                {
                    device.TimeCorrDevPara = new TimeCorrelationDevPara()
                    {
                        DaqTimestampsRelateToEcu = GetAttribute(subNode, "TsRelEcu", true),
                        ClockSource = (eXcpClockSource)GetAttribute(subNode, "ClSrc", (int)eXcpClockSource.XcpSlaveClock),
                        Readability = (eXcpClockReadability)GetAttribute(subNode, "ClRdab", (int)eXcpClockReadability.NotReadable),
                        SynchFeatures = (eXcpSynchFeature)GetAttribute(subNode, "SynFeat", (int)eXcpSynchFeature.SynUnsupported),
                        Quality = (byte)GetAttribute(subNode, "Qual", 0u),
                        TimestampTicks = GetAttribute(subNode, "TTicks", 1u),
                        TimestampUnit = (TimestampResolution)GetAttribute(subNode, "TUnit", (int)TimestampResolution.Time1PS),
                        TimestampSize8 = GetAttribute(subNode, "TSize8", true),
                        MaxTimestampVal = GetAttribute(subNode, "MaxTs", UInt64.MaxValue),
                        Epoch = (eXcpEpoch)GetAttribute(subNode, "Epoch", (int)eXcpEpoch.Arbitrary)
                    };

                    // A clock id of any length other than eight bytes, or a missing one, is
                    // replaced by a new eight-byte array, so ClockID always holds exactly eight
                    // bytes; for example a six-byte value is discarded.
                    var cid = GetArrayAttribute(subNode, "ClockId");
                    device.TimeCorrDevPara.ClockID = (cid == null || cid.Length != 8) ? (new byte[8]) : cid;

                    return;
                }
            }
        }

        /// <summary>
        /// Reads the attributes common to every protocol device; a nonzero trigger id is not
        /// resolved here but stored with the device in triggerableToTriggerId.
        /// </summary>
        private void ReadProtocolDevice(XmlNode node, ProtocolDevice device)
        {
            device.ActiveAfterK15Off = GetBooleanAttribute(node, "klemme15End");
            device.LifeGuarding = (ushort)GetUnsignedAttribute(node, "lifeGuarding");
            device.ShortName = GetAttribute(node, "shortName");
            uint triggerId = GetUnsignedAttribute(node, "trigger");
            if (triggerId != 0)
            {
                triggerableToTriggerId.Add(device, triggerId);
            }

            // If several BlockRead children exist, the last one read becomes device.Block.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == typeof(BlockRead).Name)
                {
                    device.Block = ReadBlockRead(subNode);
                }
            }
        }

        /// <summary>
        /// Returns null for an element of any other name, so callers can pass an unchecked node.
        /// </summary>
        private BlockRead ReadBlockRead(XmlNode node)
        {
            if (node.Name != typeof(BlockRead).Name)
            {
                return null;
            }

            BlockRead data = new BlockRead();
            data.Active = GetBooleanAttribute(node, "active");
            data.ChecksumCalculation = GetBooleanAttribute(node, "checksum");
            data.Interruptible = GetBooleanAttribute(node, "interruptible");
            data.Protection = (ResourceProtection)GetUnsignedAttribute(node, "access");
            ReadTriggerable(node, data);

            // The seed key and its type are only read when the seedKey attribute exists; otherwise
            // both keep the defaults of BlockRead.
            if (node.Attributes["seedKey"] != null)
            {
                data.SeedKey = GetSeedKey(node);
                data.SeedKeyType = GetAttribute(node, "seedKeyType", 0);
            }

            // A data id of 0 means no data block; any other id is looked up in idSegment, so
            // segments must have been read before this block.
            uint dataId = GetUnsignedAttribute(node, "data");
            if (dataId != 0)
            {
                data.DataBlock = idSegment[dataId];
            }

            return data;
        }

        /// <summary>
        /// Builds a protocol layer; a Source child is read by calling this method again, so the
        /// source is a nested XcpProtocolLayer with its own commands, timeouts and version.
        /// </summary>
        private XcpProtocolLayer ReadXcpProtocol(XmlNode node)
        {
            XcpProtocolLayer protocol = new XcpProtocolLayer();

            XmlNode source = null;
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Source")
                {
                    source = subNode;
                }
                else if (subNode.Name == "OptionalCommands")
                {
                    protocol.Commands = new Collection<uint>();
                    ReadCommands(protocol.Commands, subNode);
                }
                else if (subNode.Name == "OptionalL1Commands")
                {
                    protocol.Lev1Commands = new Collection<uint>();
                    ReadCommands(protocol.Lev1Commands, subNode);
                }
                else if (subNode.Name == "Communication")
                {
                    protocol.Communication = ReadCommunication(subNode);
                }
            }

            // The Source element is read after the loop, so its position among the children does
            // not matter and only the last Source found is used.
            if (source != null)
            {
                protocol.Source = ReadXcpProtocol(source);
            }

            protocol.AddressGranularity = (byte)GetUnsignedAttribute(node, "addressGranularity");
            protocol.ByteOrder = (ByteOrder)GetUnsignedAttribute(node, "byteOrder");
            protocol.MaxSizeCto = GetUnsignedAttribute(node, "maxCto");
            protocol.MaxSizeDto = GetUnsignedAttribute(node, "maxDto");
            protocol.MeasurementSplitAllowed = GetBooleanAttribute(node, "mSplit");
            // An empty or missing seedKey leaves SeedKey and SeedKeyType unset; a present value is
            // accepted whether it is a relative or absolute URI.
            string seedkey = GetAttribute(node, "seedKey");
            if (!String.IsNullOrEmpty(seedkey))
            {
                protocol.SeedKey = new Uri(seedkey, UriKind.RelativeOrAbsolute);
                protocol.SeedKeyType = GetAttribute(node, "seedKeyType", 0);
            }

            // Only one library entry is read: the formatted name is "SKLib1", and the collection
            // always has exactly one element, which may be whatever GetAttribute returns for a
            // missing attribute.
            var seedKeys = new Collection<String>();
            {
                String seedKeyID = String.Format(CultureInfo.InvariantCulture, "SKLib{0}", 1);
                seedKeys.Add(GetAttribute(node, seedKeyID));
                protocol.SeedKeyA2L = seedKeys;
            }

            // Reads seven timeouts, attributes timeout0 through timeout6, and passes each with its
            // index 0 to 6 to SetTimeout.
            for (int i = 0; i < 7; i++)
            {
                string name = string.Format(CultureInfo.InvariantCulture, "timeout{0}", i);
                uint timeout = GetUnsignedAttribute(node, name);
                protocol.SetTimeout(i, timeout);
            }

            protocol.Version = GetVersionAttribute(node, "version");
            return protocol;
        }

        /// <summary>
        /// The DAQ list element is held back until all other children are read, so rasters are
        /// registered in xcpRaster and daq.Source exists before DAQ lists, whose Source children
        /// use daq.Source, are built.
        /// </summary>
        private XcpDaq ReadDaq(XmlNode node, XcpProtocolLayer protocol)
        {
            XcpDaq daq = new XcpDaq(protocol);
            ReadAttributes(daq, node);
            XmlNode daqListNode = null;
            foreach (XmlNode subNode in node)
            {
                if (subNode.Name == "DaqListList")
                {
                    daqListNode = subNode;
                }
                else if (subNode.Name == "RasterList")
                {
                    ReadXcpRasterList(daq.Rasters, subNode);
                }
                else if (subNode.Name == "Stimulation")
                {
                    daq.Stimulation = ReadStimulation(subNode);
                }
                else if (subNode.Name == "Timestamp")
                {
                    daq.Timestamp = ReadTimestamp(subNode);
                }
                else if (subNode.Name == "Source")
                {
                    // The source DAQ is created with the same protocol layer as the main DAQ; only
                    // its attributes are read, not its lists or rasters.
                    XcpDaq sourceDaq = new XcpDaq(protocol);
                    ReadAttributes(sourceDaq, subNode);
                    daq.Source = sourceDaq;
                }
            }

            if (null != daqListNode)
            {
                ReadXcpDaqList(daq, daqListNode);
            }

            // Empties the raster id map filled by ReadRaster, so the next DAQ read starts without
            // this DAQ's raster ids.
            xcpRaster.Clear();
            return daq;
        }

        private void ReadXcpRasterList(IList<Raster> list, XmlNode node)
        {
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Raster")
                {
                    XcpRaster raster = ReadRaster(subNode);
                    if (null != raster)
                    {
                        list.Add(raster);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a raster and, if it has an id attribute, registers it in xcpRaster under that id
        /// before reading its attributes; a nested Source raster registers its own id the same way.
        /// </summary>
        private XcpRaster ReadRaster(XmlNode node)
        {
            XcpRaster raster = new XcpRaster();
            if (node.Attributes["id"] != null)
            {
                uint number = GetUnsignedAttribute(node, "id");
                xcpRaster.Add(number, raster);
            }

            ReadAttributes(raster, node);
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Source")
                {
                    XcpRaster source = ReadRaster(subNode);
                    if (null != source)
                    {
                        raster.Source = source;
                        // Backward compatibility: in older config storages the raster number was stored in XcpRaster.Number and not in XcpDaq.
                        // To keep backward compatibility, the raster number is propagated to the corresponding source.
                        // From 5.4.4 on the number is stored as attribute. 
                        if ((Version.VersionInt < 544 && subNode.Attributes["id"] == null) || subNode.Attributes["number"] == null)
                        {
                            // For example, at version 543 a source element without an id copies
                            // the parent's Number even if it has a number attribute, while at
                            // version 550 a source element with a number attribute keeps its own
                            // value.
                            source.Number = raster.Number;
                        }
                    }
                }
            }

            return raster;
        }

        /// <summary>
        /// Adds one XcpDaqList per DaqList child to daq.DaqLists, in document order.
        /// </summary>
        private void ReadXcpDaqList(XcpDaq daq, XmlNode node)
        {
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "DaqList")
                {
                    XcpDaqList list = ReadXcpDaqList(subNode, daq);
                    if (list != null)
                    {
                        daq.DaqLists.Add(list);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first list seen for an id is registered in xcpDaqLists; a later list with the
        /// same id is still returned and added to the DAQ but not registered, and this map is not
        /// cleared per DAQ.
        /// </summary>
        private XcpDaqList ReadXcpDaqList(XmlNode node, XcpDaq daq)
        {
            XcpDaqList list = new XcpDaqList(daq);
            uint number = GetUnsignedAttribute(node, "id");
            if (!xcpDaqLists.ContainsKey(number))
            {
                xcpDaqLists.Add(number, list);
            }

            ReadAttributes(list, node);
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "TransportLayer")
                {
                    list.Transport = ReadTransportSettings(subNode);
                }
                else if (subNode.Name == "OdtList")
                {
                    ReadXcpOdts(list, subNode);
                }
                else if (subNode.Name == "Source")
                {
                    // The source list is bound to the DAQ's source; the as cast gives null if no
                    // Source DAQ was read, and the list is then created with a null DAQ.
                    XcpDaq sourceDaq = daq.Source as XcpDaq;
                    XcpDaqList sourceList = new XcpDaqList(sourceDaq);
                    list.Source = sourceList;
                    ReadAttributes(sourceList, subNode);
                }
            }

            return list;
        }

        private void ReadXcpOdts(XcpDaqList daqList, XmlNode node)
        {
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "Odt")
                {
                    ReadXcpOdt(daqList, subNode);
                }
            }
        }

        /// <summary>
        /// ODT boundaries are not kept: the signals of every ODT are added straight to the owning
        /// DAQ list, one after another.
        /// </summary>
        private void ReadXcpOdt(XcpDaqList daqList, XmlNode node)
        {
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.Name == "SignalList")
                {
                    ReadSignalReferences(subNode, daqList);
                }
            }
        }

        /// <summary>
        /// Every child is read for an id regardless of its element name; ids of 0, ids missing from
        /// signals and signals that are not Measurement objects are skipped.
        /// </summary>
        private void ReadSignalReferences(XmlNode node, XcpDaqList list)
        {
            foreach (XmlNode subNode in node.ChildNodes)
            {
                uint signalId = GetUnsignedAttribute(subNode, "id");
                if ((signalId != 0) && signals.ContainsKey(signalId))
                {
                    Measurement measurement = signals[signalId] as Measurement;
                    if (measurement != null)
                    {
                        list.AddElement(measurement);
                    }
                }
            }
        }

        /// <summary>
        /// Parameter groups are read only when the device element has exactly one child and it is
        /// named Groups; any other layout gives a device without groups.
        /// </summary>
        private IMeasureDevice ReadJ1939Device(XmlNode node)
        {
            EcuDevice device = new EcuDevice();
            if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Name == "Groups")
            {
                ReadParameterGroups(node.ChildNodes[0].ChildNodes, device);
            }

            device.Address = GetUnsignedAttribute(node, "address");
            device.EcuInstance = GetUnsignedAttribute(node, "ecuInstance");
            device.Function = GetUnsignedAttribute(node, "function");
            device.FunctionInstance = GetUnsignedAttribute(node, "functionInstance");
            device.IdentityNumber = GetUnsignedAttribute(node, "identityNumber");
            device.IndustryGroup = GetUnsignedAttribute(node, "industryGroup");
            device.ManufacturerCode = GetUnsignedAttribute(node, "manufacturerCode");
            device.VehicleSystem = GetUnsignedAttribute(node, "vehicleSystem");
            device.VehicleSystemInstance = GetUnsignedAttribute(node, "vehicleSystemInstance");
            return device;
        }

        private void ReadParameterGroups(XmlNodeList parameterGroups, EcuDevice device)
        {
            foreach (XmlNode subNode in parameterGroups)
            {
                if (subNode.Name == "ParameterGroup")
                {
                    ParameterGroup group = ReadParameterGroup(subNode, device);
                    if (group != null)
                    {
                        device.AddParameter(group);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null unless the element has exactly one child named Parameters, so a group
        /// without that wrapper is dropped by ReadParameterGroups.
        /// </summary>
        private ParameterGroup ReadParameterGroup(XmlNode node, EcuDevice device)
        {
            ParameterGroup group = new ParameterGroup();
            if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Name == "Parameters")
            {
                foreach (XmlNode subNode in node.ChildNodes[0].ChildNodes)
                {
                    Parameter parameter = ReadParameter(subNode);
                    if (parameter != null)
                    {
                        group.AddSignal(parameter);
                        // The parameter comes from the shared signals map, so setting
                        // MeasureDevice also changes the object stored there.
                        parameter.MeasureDevice = device;
                    }
                }
            }
            else
            {
                return null;
            }

            group.MessageId = GetUnsignedAttribute(node, "canId");
            group.Comment = GetAttribute(node, "comment");
            group.CycleTime = GetUnsignedAttribute(node, "cycleTime");

            group.Name = GetAttribute(node, "name");
            group.Requestable = GetBooleanAttribute(node, "requestable");
            group.SendType = (SignalSendType)GetUnsignedAttribute(node, "sendType");

            return group;
        }

        /// <summary>
        /// Does not create a parameter: it returns the object already stored in signals under the
        /// id, or null if the element is not named Parameter, the id is unknown, or the stored
        /// signal is not a Parameter.
        /// </summary>
        private Parameter ReadParameter(XmlNode node)
        {
            if (node.Name != "Parameter")
            {
                return null;
            }

            uint signalId = GetUnsignedAttribute(node, "id");
            if (signals.ContainsKey(signalId))
            {
                return signals[signalId] as Parameter;
            }

            return null;
        }
    }
}
