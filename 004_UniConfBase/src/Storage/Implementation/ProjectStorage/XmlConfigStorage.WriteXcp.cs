/*
 * Serializes the XCP, J1939, diagnosis and logger parts of a configuration into XML by appending
 * elements under a caller-supplied parent node. Each Write overload builds one element, writes its
 * own attributes, and then recurses into child objects, so the element tree follows the object
 * graph. Many model objects carry an optional Source object, which is written as a nested "Source"
 * element with the same attribute set. Module and memory segment ids come from lazily created
 * dictionaries kept on the storage, and SetMinFileVersion is called when the written content needs
 * a newer file format.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;

using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    /// <summary>
    ///   Storage for Configurations specified in XML files.
    /// </summary>
    public partial class XmlConfigStorage : XmlBasicStorage, IConfigStorage
    {
        /// <summary>
        /// Writes a mapping element. When the mapping has a Source, it adds a nested Source element
        /// that carries the same attribute set as the mapping itself.
        /// </summary>
        void Write(XmlNode root, AddressMapping mapping)
        {
            XmlNode node = ElementNode(root, "mapping");

            WriteAttributes(node, mapping);

            if (mapping.Source != null)
            {
                XmlNode source = ElementNode(node, "Source");
                WriteAttributes(source, mapping.Source);
            }
        }

        /// <summary>
        /// Writes the Protocol element and then its optional Communication child, before any
        /// Source, so the child elements appear in that order.
        /// </summary>
        void Write(XmlNode root, XcpProtocolLayer protocol)
        {
            XmlNode node = ElementNode(root, "Protocol");

            WriteAttributes(node, protocol);

            if (protocol.Communication != null)
            {
                Write(node, protocol.Communication);
            }

            if (protocol.Source != null)
            {
                XmlNode source = ElementNode(node, "Source");
                // The as-cast chooses the XcpProtocolLayer overload of WriteAttributes. A Source
                // of any other type reaches that overload as null.
                WriteAttributes(source, protocol.Source as XcpProtocolLayer);
            }
        }

        /// <summary>
        /// Uses root.OwnerDocument, so root must be a node inside a document.
        /// XmlDocument.OwnerDocument is null, which means passing the document itself fails here.
        /// </summary>
        void Write(XmlNode root, XcpCommunication communication)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Communication");

            root.AppendChild(node);

            WriteAttributes(node, communication);

            if (communication.Source != null)
            {
                XmlNode source = ElementNode(node, "Source");
                WriteAttributes(source, communication.Source);
            }
        }

        /// <summary>
        /// The element name is the runtime type name, so a subclass of XcpDaq produces a
        /// differently named element. The DAQ list and raster lists are always written, while
        /// Stimulation, Timestamp and Source are written only when present.
        /// </summary>
        void Write(XmlNode root, XcpDaq xcpDaq)
        {
            XmlNode node = ElementNode(root, xcpDaq.GetType().Name);

            WriteAttributes(node, xcpDaq);
            Write(node, xcpDaq.DaqLists);
            Write(node, xcpDaq.Rasters);

            if (xcpDaq.Stimulation != null)
            {
                Write(node, xcpDaq.Stimulation);
            }

            if (xcpDaq.Timestamp != null)
            {
                Write(node, xcpDaq.Timestamp);
            }

            if (xcpDaq.Source != null)
            {
                XmlNode source = ElementNode(node, "Source");
                WriteAttributes(source, xcpDaq.Source as XcpDaq);
            }
        }

        /// <summary>
        /// A RasterList element is always emitted, even when it is empty. Only entries that are
        /// XcpRaster are written; other Raster types are skipped without any output.
        /// </summary>
        void Write(XmlNode root, IList<Raster> rasters)
        {
            XmlNode node = ElementNode(root, "RasterList");

            // A non-empty list raises the required file version to at least 544, even if no entry
            // turns out to be an XcpRaster. For example, a list of two plain Raster objects gives
            // an empty RasterList but still calls SetMinFileVersion(544).
            if (rasters.Count > 0)
            {
                SetMinFileVersion(544);
            }

            foreach (Raster ras in rasters)
            {
                if (ras is XcpRaster)
                {
                    Write(node, (XcpRaster)ras);
                }
            }
        }

        void Write(XmlNode root, XcpRaster raster)
        {
            XmlNode node = ElementNode(root, "Raster");

            WriteAttributes(node, raster);
            // The user-defined flag is added here as its own "user" attribute, in addition to
            // whatever WriteAttributes writes for the raster.
            AddAttribute(node, "user", raster.UserDefined);

            if (raster.Source != null)
            {
                XmlNode source = ElementNode(node, "Source");
                WriteAttributes(source, raster.Source as XcpRaster);
            }
        }

        /// <summary>
        /// Same pattern as Communication: explicit create-and-append, attributes, then an optional
        /// Source copy.
        /// </summary>
        void Write(XmlNode root, XcpTimestamp timestamp)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Timestamp");

            root.AppendChild(node);

            WriteAttributes(node, timestamp);

            if (timestamp.Source != null)
            {
                XmlNode source = ElementNode(node, "Source");
                WriteAttributes(source, timestamp.Source);
            }
        }


        void Write(XmlNode root, XcpStimulation stimulation)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Stimulation");

            root.AppendChild(node);

            WriteAttributes(node, stimulation);

            if (stimulation.Source != null)
            {
                XmlNode source = ElementNode(node, "Source");
                WriteAttributes(source, stimulation.Source);
            }
        }


        /// <summary>
        /// The DaqListList element is created and appended even when daqLists is empty, so readers
        /// always find the container.
        /// </summary>
        void Write(XmlNode root, IList<DaqList> daqLists)
        {
            XmlNode node = root.OwnerDocument.CreateElement("DaqListList");

            root.AppendChild(node);

            foreach (DaqList list in daqLists)
            {
                Write(node, list);
            }
        }

        void Write(XmlNode root, DaqList list)
        {
            XmlNode node = root.OwnerDocument.CreateElement("DaqList");

            root.AppendChild(node);

            // The id comes from GetDaqListId and is written before the XcpDaqList attributes. The
            // list's own properties therefore do not decide the id attribute.
            UInt32 id = GetDaqListId(list);

            AddAttribute(node, "id", id);
            // A DaqList that is not an XcpDaqList is passed on as null to the XcpDaqList overload
            // of WriteAttributes.
            WriteAttributes(node, list as XcpDaqList);

            if (list.Transport != null)
            {
                Write(node, list.Transport);
            }

            // The ODT list is always written, after the optional TransportLayer and before the
            // optional Source.
            Write(node, list.Odts);

            if (list.Source != null)
            {
                XmlNode source = ElementNode(node, "Source");

                // Serialization changes the model here: the Source object's UsedBytes is set to 0
                // before its attributes are written. It stays 0 after this method returns.
                list.Source.UsedBytes = 0;
                WriteAttributes(source, list.Source as XcpDaqList);
            }
        }

        void Write(XmlNode root, IList<Odt> odts)
        {
            XmlNode node = ElementNode(root, "OdtList");

            foreach (Odt odt in odts)
            {
                Write(node, odt);
            }
        }

        /// <summary>
        /// An ODT stores only its size and references to its measurements by identifier, not the
        /// measurement definitions themselves.
        /// </summary>
        void Write(XmlNode root, Odt odt)
        {
            XmlNode node = ElementNode(root, "Odt");

            AddAttribute(node, "size", odt.Size);

            WriteSignalReference(node, odt.Elements);
        }

        /// <summary>
        /// Each Measurement becomes a Signal child holding only an id attribute taken from
        /// Identifier. The list order is preserved in the XML.
        /// </summary>
        void WriteSignalReference(XmlNode root, IList<Measurement> list)
        {
            XmlNode node = ElementNode(root, "SignalList");

            foreach (Measurement mea in list)
            {
                AddAttribute(ElementNode(node, "Signal"), "id", mea.Identifier);
            }
        }

        /// <summary>
        /// The type attribute holds the runtime class name. Only DaqListCanSettings adds further
        /// attributes, so any other transport type yields a TransportLayer element carrying just
        /// its type.
        /// </summary>
        void Write(XmlNode root, DaqListTransport settings)
        {
            XmlNode node = ElementNode(root, "TransportLayer");

            AddAttribute(node, "type", settings.GetType().Name);

            if (settings is DaqListCanSettings)
            {
                Write(node, (DaqListCanSettings)settings);
            }
        }

        /// <summary>
        /// No new element is created here. The CAN attributes go straight onto the TransportLayer
        /// node passed in, and only the Source gets its own child element.
        /// </summary>
        void Write(XmlNode node, DaqListCanSettings can)
        {
            WriteAttributes(node, can);

            if (can.Source != null)
            {
                XmlNode source = ElementNode(node, "Source");

                // The as-cast selects the CAN overload below. A Source that is not
                // DaqListCanSettings arrives there as null.
                WriteAttributes(source, can.Source as DaqListCanSettings);
            }
        }

        void WriteAttributes(XmlNode node, DaqListCanSettings can)
        {
            AddAttribute(node, "canId", can.CanId);
            AddAttribute(node, "defaultCanId", can.DefaultCanId);
            AddAttribute(node, "canIdVariable", can.VariableCanId);
        }

        /// <summary>
        /// The caller chooses the container element name. Each raster id becomes a Raster child
        /// with an id attribute, in collection order.
        /// </summary>
        void WriteRasterReferences(XmlNode root, String listName, Collection<UInt32> rasters)
        {
            XmlNode node = ElementNode(root, listName);

            foreach (UInt32 id in rasters)
            {
                AddAttribute(ElementNode(node, "Raster"), "id", id);
            }
        }


        /// <summary>
        /// Always appends a Groups element, then one ParameterGroup element per group in list
        /// order.
        /// </summary>
        void WriteParameterGroups(XmlNode root, Collection<ParameterGroup> groupList)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Groups");

            root.AppendChild(node);

            foreach (ParameterGroup group in groupList)
            {
                WriteParameterGroup(node, group);
            }
        }

        void WriteParameterGroup(XmlNode root, ParameterGroup group)
        {
            XmlNode node = root.OwnerDocument.CreateElement("ParameterGroup");

            root.AppendChild(node);

            // The Parameters child is appended before the group attributes are set. Attribute
            // order does not change the XML meaning, so this sequence only affects the textual
            // layout.
            WriteParameters(node, group.Parameters);

            AddAttribute(node, "canId", group.MessageId);
            AddAttribute(node, "comment", group.Comment);
            AddAttribute(node, "cycleTime", group.CycleTime);
            AddAttribute(node, "length", group.Length);
            AddAttribute(node, "name", group.Name);
            AddAttribute(node, "requestable", group.Requestable);
            // SendType is cast to UInt32 so that the numeric value of the enum is stored rather
            // than its name.
            AddAttribute(node, "sendType", (UInt32)group.SendType);
        }

        void WriteParameters(XmlNode root, ReadOnlyCollection<ISignal> parameter)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Parameters");

            root.AppendChild(node);

            // The foreach performs an explicit cast of each ISignal to Parameter. Every entry must
            // therefore be a Parameter, or an InvalidCastException is thrown part way through,
            // leaving a partly written Parameters element.
            foreach (Parameter signal in parameter)
            {
                XmlNode signalNode = root.OwnerDocument.CreateElement("Parameter");

                node.AppendChild(signalNode);

                AddAttribute(signalNode, "id", signal.Identifier);
            }
        }


        /// <summary>
        /// The name decoration definition is written into the SignalSourceList before any
        /// SignalSource entries, so it precedes them in the file.
        /// </summary>
        void WriteSources(XmlNode root, Collection<ISignalSource> sources, SignalNameDecoration deco)
        {
            XmlNode node = root.OwnerDocument.CreateElement("SignalSourceList");

            root.AppendChild(node);

            XmlSerializeSignalNameDecoration.WriteDecorationDef(node, deco);

            foreach (ISignalSource source in sources)
            {
                WriteSource(node, source);
            }
        }


        void WriteSource(XmlNode root, ISignalSource source)
        {
            XmlNode node = root.OwnerDocument.CreateElement("SignalSource");

            root.AppendChild(node);

            AddAttribute(node, "comment", source.Comment);

            Uri loc;

            if (!source.Location.IsAbsoluteUri)
            {
                loc = source.Location;
            }
            else
            {
                loc = Location.MakeRelativeUri(source.Location);
            }

            AddAttribute(node, "filePath", loc.ToString());
            AddAttribute(node, "name", source.Name);
            AddAttribute(node, "id", source.Id);
            AddAttribute(node, "type", source.GetType().Name);
            AddAttribute(node, "version", source.Version);

            // The arpdu attribute is written only when it is true, so sources without AR PDUs
            // carry no arpdu attribute at all.
            if (source.HasArPdus)
            {
                AddAttribute(node, "arpdu", source.HasArPdus);
            }

            // Only sources that implement IDbcInterface are checked, and canFD is written only
            // when IsCanFd is true; otherwise the attribute is omitted.
            var dbcSource = source as IDbcInterface;

            if (dbcSource != null)
            {
                if (((IDbcInterface)source).IsCanFd)
                {
                    AddAttribute(node, "canFD", true);
                }
            }

            // For sources that are not a DiagnoseStorage, the cast yields null and
            // WriteDiagnoseStorage returns without writing anything.
            WriteDiagnoseStorage(node, source as DiagnoseStorage);
        }

        void WriteDiagnoseStorage(XmlNode node, DiagnoseStorage diagnoseStorage)
        {
            if (diagnoseStorage == null)
            {
                return;
            }

            // Any diagnosis source raises the required file version to at least 608, including
            // non-OBD2 storages that otherwise add no elements.
            SetMinFileVersion(608);

            if (diagnoseStorage is Obd2DiagStorage)
            {
                var diagStorage = (Obd2DiagStorage)diagnoseStorage;

                // AppendChild returns the node it appended, so creating and attaching each of the
                // four parameter elements happens in one line.
                XmlNode ifP = node.AppendChild(node.OwnerDocument.CreateElement("Obd2InterfaceParam"));

                AddAttribute(ifP, "bitrate", diagStorage.IP_BitRate);
                AddAttribute(ifP, "extendedFrame", diagStorage.IP_ExtendedFrames);

                XmlNode coP = node.AppendChild(node.OwnerDocument.CreateElement("Obd2CommParam"));

                AddAttribute(coP, "toP2Can", diagStorage.CP_ToP2Can);
                AddAttribute(coP, "toP2sCan", diagStorage.CP_ToP2sCan);
                AddAttribute(coP, "toNAr", diagStorage.CP_ToNAr);
                AddAttribute(coP, "toNCr", diagStorage.CP_ToNCr);
                AddAttribute(coP, "singleReq", diagStorage.CP_SingleRequest);
                AddAttribute(coP, "forceEobd", diagStorage.CP_ForceEobd);
                AddAttribute(coP, "forcePduMax", diagStorage.CP_ForcePduLen);

                XmlNode clP = node.AppendChild(node.OwnerDocument.CreateElement("Obd2ClientParam"));

                AddAttribute(clP, "ignOffAct", diagStorage.CL_IgnOffAct);
                AddAttribute(clP, "logSuppPar", diagStorage.CL_LogSupportedPar);


                // The InfoType child records which OBD2 information items are requested: VIN,
                // calibration id, CVN, ECU name and the two in-use performance tracking values.
                XmlNode infoP = node.AppendChild(node.OwnerDocument.CreateElement("InfoType"));

                AddAttribute(infoP, "vin", diagStorage.INFO_GetVIN);
                AddAttribute(infoP, "cid", diagStorage.INFO_GetCalibrationID);
                AddAttribute(infoP, "cvn", diagStorage.INFO_GetCVN);
                AddAttribute(infoP, "name", diagStorage.INFO_GetEcuName);
                AddAttribute(infoP, "ipts", diagStorage.INFO_GetIPT_Spark);
                AddAttribute(infoP, "iptc", diagStorage.INFO_GetIPT_Compr);

                // The trigger reference is written on the SignalSource node itself, not on one of
                // the OBD2 child elements, and only its Id is stored.
                if (diagStorage.Trigger != null)
                {
                    AddAttribute(node, "trigger", diagStorage.Trigger.Id);
                }
            }
        }


        /// <summary>
        /// Assigns each module a stable number on first request. The dictionary and counter are
        /// created together on first use, starting at 1. For example, requests for modules A, B, A
        /// return 1, 2, 1.
        /// </summary>
        UInt32 GetModuleId(Module module)
        {
            if (moduleIds == null)
            {
                moduleIds = new Dictionary<Module, UInt32>();

                moduleId = 1;
            }

            if (!moduleIds.ContainsKey(module))
            {
                // The post-increment stores the current counter and then advances it, so ids are
                // consecutive with no gaps.
                moduleIds.Add(module, moduleId++);
            }

            return moduleIds[module];
        }


        /// <summary>
        /// The element name is the module's runtime type name. module.SignalSource must be
        /// non-null, because its Id is read to reference the source.
        /// </summary>
        void Write(XmlNode root, Module module)
        {
            XmlNode node = ElementNode(root, module.GetType().Name);

            AddAttribute(node, "comment", module.Comment);
            AddAttribute(node, "name", module.Name);
            AddAttribute(node, "source", module.SignalSource.Id);
            AddAttribute(node, "xgw", module.IsXcpGateway);

            UInt32 id = GetModuleId(module);

            AddAttribute(node, "id", id);

            // Default devices are written in full under DefaultDevice, while the module's Devices
            // collection is written only as id references.
            XmlNode defNode = ElementNode(node, "DefaultDevice");

            foreach (ProtocolDevice device in module.DefaultDevices.Values)
            {
                WriteDevice(defNode, device);
            }

            WriteDeviceReferences(node, module.Devices);

            if (module.Memory != null)
            {
                Write(node, module.Memory);
            }
        }

        void Write(XmlNode root, Collection<MemorySegment> segments)
        {
            XmlNode node = ElementNode(root, "Segments");

            foreach (MemorySegment segment in segments)
            {
                Write(node, segment);
            }
        }

        void Write(XmlNode root, MemorySegment segment)
        {
            XmlNode node = ElementNode(root, "Segment");

            UInt32 id = GetId(segment);

            AddAttribute(node, "id", id);
            AddAttribute(node, "address", segment.Address);
            AddAttribute(node, "addressExtension", segment.AddressExtension);
            AddAttribute(node, "attribute", (UInt32)segment.Attribute);
            AddAttribute(node, "comment", segment.LongIdentifier);
            AddAttribute(node, "type", (UInt32)segment.MemoryType);
            AddAttribute(node, "name", segment.Name);
            AddAttribute(node, "program", (UInt32)segment.ProgramType);
            AddAttribute(node, "size", segment.Size);
            AddAttribute(node, "shortName", segment.ShortName);
            AddAttribute(node, "user", segment.UserDefined);

            // Writes exactly five offsets, named offset0 to offset4 from GetOffset(0) to
            // GetOffset(4). The invariant culture keeps the generated attribute names fixed
            // regardless of locale.
            for (int i = 0; i < 5; i++)
            {
                String name = String.Format(CultureInfo.InvariantCulture, "offset{0}", i);

                AddAttribute(node, name, segment.GetOffset(i));
            }
        }


        /// <summary>
        /// Numbers segments by insertion count. Since this code never removes entries, the first
        /// new segment gets 1, the next 2, and so on, and a repeated segment returns its earlier
        /// id.
        /// </summary>
        UInt32 GetId(MemorySegment segment)
        {
            if (segmentId == null)
            {
                segmentId = new Dictionary<MemorySegment, UInt32>();
            }

            if (!segmentId.ContainsKey(segment))
            {
                segmentId[segment] = (UInt32)segmentId.Count + 1;
            }

            return segmentId[segment];
        }


        /// <summary>
        /// Devices are referenced only by Id; their definitions are expected elsewhere in the file.
        /// </summary>
        void WriteDeviceReferences(XmlNode root, Collection<IMeasureDevice> devices)
        {
            XmlNode node = ElementNode(root, "DeviceList");

            foreach (IMeasureDevice device in devices)
            {
                AddAttribute(ElementNode(node, "Device"), "id", device.Id);
            }
        }


        void WriteInterfaces(XmlNode root, Collection<LoggerInterface> ifaces)
        {
            XmlNode node = root.OwnerDocument.CreateElement("InterfaceList");

            root.AppendChild(node);

            foreach (LoggerInterface iface in ifaces)
            {
                WriteInterface(node, iface);
            }
        }

        /// <summary>
        /// Appends a HardwareInterface element, fills it from the hardware interface through the
        /// overload that takes the node second, and then adds the source references and attributes.
        /// </summary>
        void WriteInterface(XmlNode root, LoggerInterface iface)
        {
            XmlNode node = root.OwnerDocument.CreateElement("HardwareInterface");

            root.AppendChild(node);

            WriteInterface(iface.HWInterface, node);

            WriteSourceReferences(node, iface.SignalSource);

            AddAttribute(node, "id", iface.Id);

            AddAttribute(node, "interfaceNumber", iface.InterfaceNumber);

            // The virtIntf attribute is written only for positive values, so a value of 0 leaves
            // it absent from the element.
            if (iface.VirtInterfaceNumber > 0)
            {
                AddAttribute(node, "virtIntf", iface.VirtInterfaceNumber);
            }

            AddAttribute(node, "name", iface.Name);
        }

        /// <summary>
        /// Each source is written only as a SignalSource element with an id. This is unlike
        /// WriteSource, which writes the full source definition.
        /// </summary>
        void WriteSourceReferences(XmlNode root, Collection<ISignalSource> sources)
        {
            XmlNode node = root.OwnerDocument.CreateElement("SignalSourceList");

            root.AppendChild(node);

            foreach (ISignalSource source in sources)
            {
                XmlNode reader = root.OwnerDocument.CreateElement("SignalSource");

                node.AppendChild(reader);

                AddAttribute(reader, "id", source.Id);
            }
        }

        void WriteConditions(XmlNode root, Collection<Condition> conditions)
        {
            XmlNode node = root.OwnerDocument.CreateElement("ConditionList");

            root.AppendChild(node);

            foreach (Condition cond in conditions)
            {
                WriteCondition(node, cond);
            }
        }

        /// <summary>
        /// Writes the attributes common to every condition, with type set to the runtime class
        /// name. Then at most one type-specific branch runs, tested in the order signal, filter,
        /// cycle; any other subclass gets only the common attributes.
        /// </summary>
        void WriteCondition(XmlNode root, Condition condition)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Condition");

            root.AppendChild(node);

            AddAttribute(node, "clear", condition.AutoClear);
            AddAttribute(node, "edge", condition.Edge);
            AddAttribute(node, "followupTime", condition.FollowUpTime);
            AddAttribute(node, "id", condition.Id);
            AddAttribute(node, "initValue", condition.InitialValue);
            AddAttribute(node, "inverted", condition.LogicInverted);
            AddAttribute(node, "name", condition.Name);
            AddAttribute(node, "type", condition.GetType().Name);

            if (condition is AbstractSignalCondition)
            {
                WriteCondition(node, (AbstractSignalCondition)condition);
            }
            else if (condition is FilterCondition)
            {
                WriteCondition(node, (FilterCondition)condition);
            }
            else if (condition is CycleCondition)
            {
                WriteCondition(node, (CycleCondition)condition);
            }
        }


        void WriteCondition(XmlNode node, AbstractSignalCondition condition)
        {
            AddAttribute(node, "leadTime", condition.LeadTime);

            // The signal reference and the range or change values are written only when a Signal
            // is assigned. The lead time is written in every case.
            if (condition.Signal != null)
            {
                AddAttribute(node, "signal", condition.Signal.Identifier);

                if (condition is RangeCondition)
                {
                    RangeCondition range = (RangeCondition)condition;

                    // A range condition stores its bounds through SetValue under the attribute
                    // names max and min.
                    SetValue(node, "max", range.Max);
                    SetValue(node, "min", range.Min);
                }
                else if (condition is SignalChangeCondition)
                {
                    WriteCondition(node, (SignalChangeCondition)condition);
                }
            }
        }

        void WriteCondition(XmlNode node, SignalChangeCondition condition)
        {
            AddAttribute(node, "inner", condition.InnerSphere);

            // Delta reuses the "max" attribute name, and the asymmetric opposite delta below
            // reuses "min", matching the names a RangeCondition uses.
            if (condition.Delta != null)
            {
                SetValue(node, "max", condition.Delta);
            }

            if (condition is AsymetricChangeCondition)
            {
                AsymetricChangeCondition oppo = (AsymetricChangeCondition)condition;

                SetValue(node, "min", oppo.DeltaOpposite);
            }
            else if (condition is DirectedChangeCondition)
            {
                DirectedChangeCondition direct = (DirectedChangeCondition)condition;

                AddAttribute(node, "descending", direct.DescendingDirection);
            }
        }

        /// <summary>Writes the channels of a cycle condition.</summary>
        /// <param name="node">The node.</param>
        /// <param name="condition">The condition.</param>
        void WriteCondition(XmlNode node, CycleCondition condition)
        {
            WriteChannelReference(node, condition.Channels);
        }


        /// <summary>
        /// Channels are referenced by Identifier only, each as a Channel child of a Channels
        /// element.
        /// </summary>
        void WriteChannelReference(XmlNode root, Collection<Channel> channels)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Channels");

            root.AppendChild(node);

            foreach (Channel chn in channels)
            {
                XmlNode chnNode = root.OwnerDocument.CreateElement("Channel");

                node.AppendChild(chnNode);

                AddAttribute(chnNode, "id", chn.Identifier);
            }
        }


        /// <summary>
        /// Filter references are written for every filter condition. Diagnosis-specific attributes
        /// and trouble codes are added only for DiagnosisCondition.
        /// </summary>
        void WriteCondition(XmlNode node, FilterCondition condition)
        {
            WriteFilterReferences(node, condition.Filter);

            if (condition is DiagnosisCondition)
            {
                WriteCondition(node, (DiagnosisCondition)condition);
            }
        }

        void WriteCondition(XmlNode node, DiagnosisCondition condition)
        {
            AddAttribute(node, "allCodes", condition.AllTroubleCodes);

            AddAttribute(node, "negative", condition.Negative);

            WriteTroubleCodes(node, condition.TroubleCodes);
        }


        void WriteTroubleCodes(XmlNode root, Collection<DiagnosticTroubleCode> codes)
        {
            XmlNode node = root.OwnerDocument.CreateElement("CodeList");

            root.AppendChild(node);
            // From here root points to the new CodeList element, so each trouble code element is
            // appended inside the list rather than to the condition node.
            root = node;

            // The element name for each code is taken from the DiagnosticTroubleCode type name.
            String name = typeof(DiagnosticTroubleCode).Name;

            foreach (DiagnosticTroubleCode code in codes)
            {
                node = root.OwnerDocument.CreateElement(name);

                root.AppendChild(node);

                Write(node, code);
            }
        }

        /// <summary>
        /// Fmi is stored under "errorValue" and OccurrenceCounter under "errorCycles". The
        /// attribute names differ from the property names, so reading code must use these names.
        /// </summary>
        void Write(XmlNode node, DiagnosticTroubleCode code)
        {
            AddAttribute(node, "comment", code.Comment);
            AddAttribute(node, "errorValue", code.Fmi);
            AddAttribute(node, "name", code.Name);
            AddAttribute(node, "errorCycles", code.OccurrenceCounter);
            AddAttribute(node, "spn", code.Spn);
        }
    }
}
