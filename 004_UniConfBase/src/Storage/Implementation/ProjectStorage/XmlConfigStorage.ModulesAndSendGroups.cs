/*
 * Reads and writes the module, send group, trigger, filter and auto wake parts of a recording
 * configuration XML, and links objects that refer to each other by numeric id once reading is
 * done. The read methods build model objects from attributes and record references as ids in
 * dictionaries shared across the class, such as trigger, DAQ list and device ids. The Resolve
 * methods then turn those ids into object references, so they must run after the referenced
 * triggers, DAQ lists, channels and devices have been read. The write methods mirror the read side
 * element by element, and call SetMinFileVersion whenever they emit an attribute or element type
 * that needs a newer file version.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Model.SendGroups;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;
using Module = DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Module;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    /// <summary>
    /// XML storage helper for the configuration file.
    /// </summary>
    public partial class XmlConfigStorage : XmlBasicStorage, IConfigStorage
    {
        /// <summary>
        /// Builds a Module from the node's attributes and attaches it to the A2LStorage found in
        /// sources under the "source" id. It takes the signal list already gathered in
        /// moduleSignals under the module's own "id", so both lookups need entries for those ids
        /// before this runs.
        /// </summary>
        private void ReadModule(XmlNode node)
        {
            var module = new Module
            {
                Comment = GetAttribute(node, "comment"),
                Name = GetAttribute(node, "name"),
                IsXcpGateway = GetBooleanAttribute(node, "xgw")
            };

            uint sourceId = GetUnsignedAttribute(node, "source");
            var source = sources[sourceId] as A2LStorage;
            source.Modules.Add(module);
            module.SignalSource = source;

            uint id = GetUnsignedAttribute(node, "id");
            module.Signals = moduleSignals[id];
            // Each measurement gets a back reference to its module; null entries in the prepared
            // list are skipped.
            foreach (Measurement signal in module.Signals)
            {
                if (signal != null)
                {
                    signal.Module = module;
                }
            }

            // Child elements are matched by name, and any element not named below is ignored.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "DeviceList")
                {
                    // Device ids are only recorded against this module here; the devices
                    // themselves are not read by this branch.
                    PrepareDeviceReferences(child, module);
                }
                else if (child.Name == "DefaultDevice")
                {
                    // Only CCP and XCP devices are kept as defaults, under the keys "CCP" and
                    // "XCP". Any other ProtocolDevice is dropped, and a second default of the same
                    // kind replaces the first.
                    var device = ReadDevices(child) as ProtocolDevice;
                    if (device != null)
                    {
                        if (device is CcpDevice)
                        {
                            module.DefaultDevices["CCP"] = device;
                        }
                        else if (device is XcpDevice)
                        {
                            module.DefaultDevices["XCP"] = device;
                        }
                    }
                }
                else if (child.Name == "Segments")
                {
                    ReadMemorySegments(module, child);
                }
            }
        }

        /// <summary>
        /// The Memory collection is created only if the Segments element has children, so a module
        /// with an empty list keeps a null Memory. An existing collection is appended to, not
        /// replaced.
        /// </summary>
        private void ReadMemorySegments(Module module, XmlNode list)
        {
            if (module.Memory == null && list.ChildNodes.Count > 0)
            {
                module.Memory = new Collection<MemorySegment>();
            }

            foreach (XmlNode child in list.ChildNodes)
            {
                // Non-Segment children come back as null and are skipped.
                var segment = ReadMemorySegment(child);

                if (segment != null)
                {
                    module.Memory.Add(segment);
                }
            }
        }

        /// <summary>
        /// Returns null for any element not named "Segment". Numeric attributes are cast straight
        /// to the enum and byte types without checks.
        /// </summary>
        private MemorySegment ReadMemorySegment(XmlNode node)
        {
            if (node.Name != "Segment")
            {
                return null;
            }

            var memSegment = new MemorySegment
            {
                Address = GetUnsignedAttribute(node, "address"),
                AddressExtension = (byte) GetUnsignedAttribute(node, "addressExtension"),
                Attribute = (MemoryAttribute) GetUnsignedAttribute(node, "attribute"),
                LongIdentifier = GetAttribute(node, "comment"),
                MemoryType = (MemoryType) GetUnsignedAttribute(node, "type"),
                ShortName = GetAttribute(node, "shortName"),
                Name = GetAttribute(node, "name"),
                ProgramType = (ProgramType) GetUnsignedAttribute(node, "program"),
                Size = GetUnsignedAttribute(node, "size"),
                UserDefined = GetBooleanAttribute(node, "user")
            };

            // Reads five signed offsets from the attributes offset0 to offset4; for example, index
            // 3 formats to "offset3" and is stored with SetOffset(3, ...).
            for (int index = 0; index < 5; index++)
            {
                string offset = string.Format(CultureInfo.InvariantCulture, "offset{0}", index);
                memSegment.SetOffset(index, GetSignedAttribute(node, offset));
            }

            // The segment is registered under its id so it can be found by id later; a repeated id
            // replaces the earlier segment in idSegment.
            uint id = GetUnsignedAttribute(node, "id");

            idSegment[id] = memSegment;
            return memSegment;
        }

        /// <summary>
        /// Maps each Device child's id to the given module; children with other names are ignored.
        /// </summary>
        private void PrepareDeviceReferences(XmlNode node, Module module)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "Device")
                {
                    var id = GetUnsignedAttribute(child, "id");

                    // The dictionary is created on first use, so it stays null if no module lists
                    // any device.
                    if (deviceModule == null)
                    {
                        deviceModule = new Dictionary<uint, Module>();
                    }

                    // If several modules list the same device id, the first module read keeps it.
                    if (!deviceModule.ContainsKey(id))
                    {
                        deviceModule[id] = module;
                    }
                }
            }
        }

        /// <summary>
        /// Writes every module key of moduleList under a ModuleList element, and does nothing when
        /// the list is null. The uint values are not used here.
        /// </summary>
        private void WriteModules(XmlNode root, Dictionary<Module, uint> moduleList, RecordingConfiguration config)
        {
            if (moduleList == null)
            {
                return;
            }
            // The version number is set before any module element is written.
            config.FileVersion.VersionInt = 528;

            XmlNode node = ElementNode(root, "ModuleList");

            foreach (Module module in moduleList.Keys)
            {
                Write(node, module);
            }

            // moduleIds is emptied and set to null once the modules are written, so any later use
            // in the same pass must assign it again.
            moduleIds.Clear();
            moduleIds = null;
        }

        /// <summary>
        /// Copies the collected default event id onto each XCP variable, then appends every
        /// collected event id to the variable's Events. Events is created only when there is at
        /// least one id to add, and calling this again would add the same ids a second time.
        /// </summary>
        private void ResolveXcpVariableAssociations()
        {
            foreach (KeyValuePair<XcpVariable, uint> pair in xcpVariableToRasterId)
            {
                pair.Key.DefaultEvent = pair.Value;
            }

            foreach (KeyValuePair<XcpVariable, Collection<uint>> pair in xcpVarToRasterIdList)
            {
                foreach (uint eventId in pair.Value)
                {
                    if (pair.Key.Events == null)
                    {
                        pair.Key.Events = new Collection<uint>();
                    }
                    pair.Key.Events.Add(eventId);
                }
            }
        }

        /// <summary>
        /// Gives each XCP channel the DAQ list stored under its recorded id and takes the raster
        /// from that list's ActiveRaster. Channels whose id has no list keep their current List and
        /// Raster.
        /// </summary>
        private void ResolveXcpChannelAssociations()
        {
            foreach (KeyValuePair<IXcpChannel, uint> pair in xcpChannelToDaqListId)
            {
                if (xcpDaqLists.ContainsKey(pair.Value))
                {
                    pair.Key.List = xcpDaqLists[pair.Value];
                    pair.Key.Raster = pair.Key.List.ActiveRaster;
                }
            }
        }

        /// <summary>
        /// Each OutEntries child becomes one OutputEntries in the group, in document order.
        /// </summary>
        private void ReadOutEntries(XmlNode node, SignalSendGroup group)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "OutEntries")
                {
                    var outEntries = ReadOutEntries(child);

                    if (outEntries != null)
                    {
                        group.OutEntries.Add(outEntries);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one output entry set. A missing "ftype" gives 0, and an interface id of 0 or one
        /// not in interfaces leaves Output unset.
        /// </summary>
        private OutputEntries ReadOutEntries(XmlNode node)
        {
            var entries = new OutputEntries();

            entries.Delay = GetUnsignedAttribute(node, "delay");
            entries.FrameType = GetAttribute(node, "ftype", 0);

            uint interfaceType = GetUnsignedAttribute(node, "interface");
            if (interfaceType != 0 && interfaces.ContainsKey(interfaceType))
            {
                entries.Output = interfaces[interfaceType];
            }

            // Ranges and SendSignals children are read; other children, including the empty
            // Messages element the writer emits, are ignored.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "Ranges")
                {
                    ReadRanges(child.ChildNodes, entries);
                }
                else if (child.Name == "SendSignals")
                {
                    ReadSendSignals(child.ChildNodes, entries.Signals);
                }
            }
            return entries;
        }

        /// <summary>
        /// Creates a SendSignal for each "SendSignal" element and skips other elements. The
        /// signal's own initial Rate is passed as the fallback for the "rate" attribute.
        /// </summary>
        private void ReadSendSignals(XmlNodeList nodes, IList<SendSignal> sendSignals)
        {
            foreach (XmlNode node in nodes)
            {
                if (node.Name != "SendSignal")
                {
                    continue;
                }

                var sendSignal = new SendSignal();
                sendSignal.Multiplexed = GetBooleanAttribute(node, "multiplexor");
                sendSignal.Name = GetAttribute(node, "name");
                sendSignal.Rate = GetAttribute(node, "rate", sendSignal.Rate);

                // The type name written by WriteSendSignal decides the form: a ConstantSignal is
                // stored inline, and any other signal is a reference to an id in signals.
                if (GetAttribute(node, "signalType") == typeof(ConstantSignal).Name)
                {
                    // a constant signal is written in place of the reference
                    sendSignal.Signal = ReadConstantSignal(node);
                }
                else
                {
                    uint signalId = GetUnsignedAttribute(node, "signal");
                    // An id with no entry in signals leaves Signal unset, but the SendSignal is
                    // still added.
                    if (signals.ContainsKey(signalId))
                    {
                        sendSignal.Signal = signals[signalId];
                    }
                }

                sendSignals.Add(sendSignal);
            }
        }

        /// <summary>
        /// The "type" attribute must equal the class name MessageSendGroup or SignalSendGroup, as
        /// written by WriteSendGroup; groups of any other type are skipped without error.
        /// </summary>
        private void ReadSendGroups(XmlNodeList groups, RecordingConfiguration config)
        {
            foreach (XmlNode node in groups)
            {
                if (node.Name != "SendGroup")
                {
                    continue;
                }

                ISendGroup group = null;
                string type = GetAttribute(node, "type");
                if (type == typeof(MessageSendGroup).Name)
                {
                    group = ReadMessageSendGroup(node, config);
                }
                else if (type == typeof(SignalSendGroup).Name)
                {
                    group = ReadSignalSendGroup(node);
                }

                if (group != null)
                {
                    // Id and triggerable data are applied after the group is built, so the group
                    // is complete when it is added to the configuration.
                    group.Id = GetUnsignedAttribute(node, "id");
                    ReadTriggerable(node, group);
                    config.AddSendGroup(group);
                }
            }
        }

        /// <summary>
        /// Collects one Sequence for each "Sequence" element inside any Sequences child, in
        /// document order.
        /// </summary>
        private MessageSendGroup ReadMessageSendGroup(XmlNode node, RecordingConfiguration config)
        {
            var group = new MessageSendGroup();

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "Sequences")
                {
                    foreach (XmlNode sequenceNode in child.ChildNodes)
                    {
                        if (sequenceNode.Name == "Sequence")
                        {
                            group.Sequence.Add(ReadSequence(sequenceNode, config));
                        }
                    }
                }
            }

            return group;
        }

        /// <summary>
        /// Fills a Sequence from its attributes and its Finish, Repeat and Init children. Unlike
        /// ReadOutEntries, an interface id of 0 is looked up like any other id.
        /// </summary>
        private Sequence ReadSequence(XmlNode node, RecordingConfiguration config)
        {
            var sequence = new Sequence();
            sequence.CycleDelay = GetUnsignedAttribute(node, "delay");
            sequence.InitRequired = GetBooleanAttribute(node, "initRequired");

            uint interfaceId = GetUnsignedAttribute(node, "interface");
            if (interfaces.ContainsKey(interfaceId))
            {
                sequence.Output = interfaces[interfaceId];
            }

            // Each child fills the MessageSequence already held by the Sequence, so the order of
            // these elements in the XML does not matter.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "Finish")
                {
                    ReadMessageSequence(child, sequence.Finish, config);
                }
                else if (child.Name == "Repeat")
                {
                    ReadMessageSequence(child, sequence.Repeat, config);
                }
                else if (child.Name == "Init")
                {
                    ReadMessageSequence(child, sequence.Init, config);
                }
            }

            return sequence;
        }

        /// <summary>
        /// Missing "interruptible" keeps the MessageSequence's current value. The other two
        /// attributes are read without a fallback.
        /// </summary>
        private void ReadMessageSequence(XmlNode node, MessageSequence sequence, RecordingConfiguration config)
        {
            sequence.Active = GetBooleanAttribute(node, "active");
            sequence.Interruptible = GetAttribute(node, "interruptible", sequence.Interruptible);
            sequence.Rate = GetUnsignedAttribute(node, "rate");

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "Messages")
                {
                    foreach (XmlNode messageNode in child.ChildNodes)
                    {
                        // each message is written as a series of its own
                        var message = messageNode.Name == "Series" ? ReadSeries(messageNode, config) as CanSendMessage : null;
                        // A child that is not a Series, or whose result is not a CanSendMessage,
                        // is skipped.
                        if (message != null)
                        {
                            sequence.Messages.Add(message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always appends a SendGroups element, even when groups is empty.
        /// </summary>
        private void WriteSendGroups(XmlNode root, Collection<ISendGroup> groups)
        {
            XmlNode node = root.OwnerDocument.CreateElement("SendGroups");
            root.AppendChild(node);

            foreach (var group in groups)
            {
                WriteSendGroup(node, group);
            }
        }

        /// <summary>
        /// Writes the class name as "type" so ReadSendGroups can choose the reader. The exact type
        /// is compared, so a subclass of either group type gets only the common attributes.
        /// </summary>
        private void WriteSendGroup(XmlNode root, ISendGroup group)
        {
            XmlNode node = root.OwnerDocument.CreateElement("SendGroup");
            root.AppendChild(node);

            Type type = group.GetType();
            AddAttribute(node, "type", type.Name);
            AddAttribute(node, "id", group.Id);
            WriteTriggerable(node, group);

            if (typeof(MessageSendGroup) == type)
            {
                WriteMessageGroup(node, group as MessageSendGroup);
            }
            else if (typeof(SignalSendGroup) == type)
            {
                WriteSignalSendGroup(node, group as SignalSendGroup);
            }
        }

        /// <summary>
        /// Reads the shared name fields. A trigger id of 0 means no trigger; any other id is only
        /// queued here and is linked later by ResolveTriggerables.
        /// </summary>
        private void ReadTriggerable(XmlNode node, ITriggerable triggerable)
        {
            triggerable.Name = GetAttribute(node, "name");
            triggerable.Comment = GetAttribute(node, "comment");
            triggerable.ShortName = GetAttribute(node, "shortName");

            // resolved when all triggers are read
            uint triggerId = GetUnsignedAttribute(node, "trigger");
            if (triggerId != 0)
            {
                triggerableToTriggerId.Add(triggerable, triggerId);
            }
        }

        /// <summary>
        /// The trigger attribute is omitted when there is no trigger, which the reader treats as id
        /// 0.
        /// </summary>
        private void WriteTriggerable(XmlNode node, ITriggerable triggerable)
        {
            AddAttribute(node, "name", triggerable.Name);
            AddAttribute(node, "comment", triggerable.Comment);
            AddAttribute(node, "shortName", triggerable.ShortName);

            if (triggerable.Trigger != null)
            {
                AddAttribute(node, "trigger", triggerable.Trigger.Id);
            }
        }

        /// <summary>
        /// Writes the group's output entries inside an OutEntriesList element.
        /// </summary>
        private void WriteSignalSendGroup(XmlNode root, SignalSendGroup group)
        {
            XmlNode node = root.OwnerDocument.CreateElement("OutEntriesList");
            root.AppendChild(node);

            WriteOutEntries(node, group.OutEntries);
        }

        private void WriteOutEntries(XmlNode root, Collection<OutputEntries> outEntries)
        {
            foreach (OutputEntries entry in outEntries)
            {
                WriteOutputEntries(root, entry);
            }
        }

        /// <summary>
        /// Writes the delay and the optional interface and frame type. ftype is omitted when it is
        /// 0, which matches the reader's default of 0.
        /// </summary>
        private void WriteOutputEntries(XmlNode root, OutputEntries entries)
        {
            XmlNode node = root.OwnerDocument.CreateElement("OutEntries");
            root.AppendChild(node);

            AddAttribute(node, "delay", entries.Delay);

            if (entries.Output != null)
            {
                AddAttribute(node, "interface", entries.Output.Id);
            }

            if (entries.FrameType != (uint) 0)
            {
                AddAttribute(node, "ftype", (long) entries.FrameType);
            }

            // An empty Messages element is always added.
            XmlNode messages = root.OwnerDocument.CreateElement("Messages");
            node.AppendChild(messages);

            // Ranges are written before SendSignals, and both elements are always present even
            // when empty.
            WriteRanges(node, entries.Ranges);
            WriteSendSignals(node, entries.Signals);
        }

        /// <summary>
        /// Always appends a Ranges element, even for an empty collection.
        /// </summary>
        private void WriteRanges(XmlNode root, Collection<NumberRange> ranges)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Ranges");
            root.AppendChild(node);

            foreach (NumberRange range in ranges)
            {
                WriteRange(node, range);
            }
        }

        /// <summary>
        /// Takes a Range&lt;uint&gt;, so each NumberRange from WriteRanges is written through its
        /// Min and Max.
        /// </summary>
        private void WriteRange(XmlNode root, Range<uint> range)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Range");
            root.AppendChild(node);
            AddAttribute(node, "min", range.Min);
            AddAttribute(node, "max", range.Max);
        }

        private void WriteSendSignals(XmlNode root, IList<SendSignal> sendSignals)
        {
            XmlNode node = root.OwnerDocument.CreateElement("SendSignals");
            root.AppendChild(node);

            foreach (SendSignal signal in sendSignals)
            {
                WriteSendSignal(node, signal);
            }
        }

        /// <summary>
        /// Writes the send signal's own fields. When it has a Signal, the signal's type name is
        /// added so ReadSendSignals knows whether to read it inline or as an id.
        /// </summary>
        private void WriteSendSignal(XmlNode root, SendSignal signal)
        {
            XmlNode node = root.OwnerDocument.CreateElement("SendSignal");
            root.AppendChild(node);

            AddAttribute(node, "multiplexor", signal.Multiplexed);
            AddAttribute(node, "name", signal.Name);
            AddAttribute(node, "rate", signal.Rate);
            if (signal.Signal != null)
            {
                AddAttribute(node, "signalType", signal.Signal.GetType().Name);

                // A constant signal is written into the same element through WriteSignal, followed
                // by the signal's own name.
                if (signal.Signal is ConstantSignal)
                {
                    WriteSignal(node, (signal.Signal as CanSignal));
                    AddAttribute(node, "name", signal.Signal.Name);
                }
                else
                {
                    // Referring to a signal by Identifier raises the minimum file version to 624.
                    SetMinFileVersion(624);
                    AddAttribute(node, "signal", signal.Signal.Identifier);
                }
            }
        }

        private void WriteMessageGroup(XmlNode node, MessageSendGroup group)
        {
            WriteSequences(node, group.Sequence);
        }

        private void WriteSequences(XmlNode root, Collection<Sequence> sequences)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Sequences");
            root.AppendChild(node);

            foreach (Sequence sequence in sequences)
            {
                WriteSequence(node, sequence);
            }
        }

        /// <summary>
        /// Finish, Repeat and Init are always written, in that order, even when a message sequence
        /// is inactive or empty.
        /// </summary>
        private void WriteSequence(XmlNode root, Sequence sequence)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Sequence");
            root.AppendChild(node);
            if (sequence.Output != null)
            {
                AddAttribute(node, "interface", sequence.Output.Id);
            }
            AddAttribute(node, "delay", sequence.CycleDelay);
            AddAttribute(node, "initRequired", sequence.InitRequired);

            XmlNode finishNode = root.OwnerDocument.CreateElement("Finish");
            node.AppendChild(finishNode);
            WriteMessageSequence(finishNode, sequence.Finish);

            XmlNode repeatNode = root.OwnerDocument.CreateElement("Repeat");
            node.AppendChild(repeatNode);
            WriteMessageSequence(repeatNode, sequence.Repeat);

            XmlNode initNode = root.OwnerDocument.CreateElement("Init");
            node.AppendChild(initNode);
            WriteMessageSequence(initNode, sequence.Init);
        }

        /// <summary>
        /// Writes the three attributes that ReadMessageSequence reads back, then a Messages
        /// element.
        /// </summary>
        private void WriteMessageSequence(XmlNode node, MessageSequence sequence)
        {
            AddAttribute(node, "active", sequence.Active);
            AddAttribute(node, "interruptible", sequence.Interruptible);
            AddAttribute(node, "rate", sequence.Rate);
            WriteCanSendMessages(node, sequence.Messages);
        }

        private void WriteCanSendMessages(XmlNode root, Collection<CanSendMessage> messages)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Messages");
            root.AppendChild(node);

            foreach (CanSendMessage message in messages)
            {
                WriteCanSendMessage(node, message);
            }
        }

        /// <summary>
        /// Each message is written as a Series, which is the element name ReadMessageSequence
        /// expects inside Messages.
        /// </summary>
        private void WriteCanSendMessage(XmlNode root, CanSendMessage message)
        {
            WriteSeries(root, message);
        }

        private void RereadSignals(RecordingConfiguration config)
        {
            // Loop until all signals are resolved. We hope otherwise, but actually the container signals may occur
            // at any point in the signal list, and even the container's siblings may
            // contain yet unresolved signals that are needed for signal generation.
            // The below procedure will take nested containers on several levels into account,
            // up to a maximum of 20 repeats.
            int cycles = 20;

            while (signalNodes.Count > 0 && cycles-- > 0)
            {
                // The pending nodes are taken and signalNodes is replaced before the pass. A node
                // queued during the pass is retried in the next pass and does not change the
                // collection being walked; for example, 3 nodes queued in pass one are the only
                // ones read in pass two.
                Collection<XmlNode> nodes = signalNodes;
                signalNodes = new Collection<XmlNode>();
                foreach (XmlNode node in nodes)
                {
                    ReadSetSignal(config, node);
                }
            }
        }

        /// <summary>
        /// If explicit channel-to-DAQ-list ids were read, each CCP channel gets the list with that
        /// id. Otherwise the list is found from the raster recorded for the channel.
        /// </summary>
        private void ResolveChannelDaqAssociation()
        {
            if (ccpChannelToDaqListId.Count != 0)
            {
                foreach (uint channelId in ccpChannelToDaqListId.Keys)
                {
                    if (idToDaqList.ContainsKey(ccpChannelToDaqListId[channelId]))
                    {
                        // idToCcpChannel must hold every channel id used as a key; only the DAQ
                        // list lookup is checked first.
                        idToCcpChannel[channelId].List = idToDaqList[ccpChannelToDaqListId[channelId]];
                    }
                }
            }
            else
            {
                // Find the raster corresponding to the channel and enable it.
                foreach (KeyValuePair<uint, CcpRaster> pair in ccpChannelToRaster)
                {
                    CcpChannel channel = idToCcpChannel[pair.Key];
                    CcpVariable variable = channel.Signal as CcpVariable;
                    var device = channel.MeasureDevice as CcpDevice;
                    if (device != null)
                    {
                        // Picks the first DAQ list of the channel's device whose ActiveRaster is
                        // the very same raster object and which contains the channel's variable.
                        // Channels without a CcpDevice keep their current List.
                        foreach (CcpDaqList list in device.Daq.DaqLists)
                        {
                            if (ReferenceEquals(list.ActiveRaster, ccpChannelToRaster[pair.Key]) &&
                                list.Elements.Contains(variable))
                            {
                                channel.List = list;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links each queued triggerable to the trigger with the recorded id. A missing id is
        /// reported through OnError, the object keeps no trigger, and the loop goes on with the
        /// rest.
        /// </summary>
        private void ResolveTriggerables()
        {
            foreach (KeyValuePair<ITriggerable, uint> pair in triggerableToTriggerId)
            {
                if (trigger.ContainsKey(pair.Value))
                {
                    pair.Key.Trigger = trigger[pair.Value];
                }
                else
                {
                    // This is a configuration error
                    string errorMessage = string.Format(CultureInfo.CurrentCulture,
                        "The associated trigger for {0} was not found. Trigger for that object will not be present. " +
                        "Please check and adept your configuration.", pair.Key.Name);
                    OnError(errorMessage);
                }
            }
        }

        /// <summary>
        /// Replaces each CCP device's Trigger with the trigger registered under the same Id, so the
        /// device refers to that instance. If no trigger has that Id, the device's trigger is
        /// cleared.
        /// </summary>
        private void ResolveCcpDeviceTriggerAssociation()
        {
            foreach (IMeasureDevice device in devices.Values)
            {
                var ccpDevice = device as CcpDevice;
                if (ccpDevice != null && ccpDevice.Trigger != null)
                {
                    uint triggerId = ccpDevice.Trigger.Id;
                    if (trigger.ContainsKey(triggerId))
                    {
                        ccpDevice.Trigger = trigger[triggerId];
                    }
                    else
                    {
                        ccpDevice.Trigger = null;
                    }
                }
            }
        }

        /// <summary>
        /// Always appends a TriggerList element and writes each trigger into it in collection
        /// order.
        /// </summary>
        private void WriteTrigger(XmlNode root, Collection<ITrigger> trigger)
        {
            XmlNode node = root.OwnerDocument.CreateElement("TriggerList");
            root.AppendChild(node);

            foreach (ITrigger tr in trigger)
            {
                WriteTrigger(node, tr);
            }
        }

        /// <summary>
        /// Builds an AutoWake from the node and replaces the configuration's AutoWake; the mode
        /// number is cast straight to AutoWakeModes.
        /// </summary>
        private void ReadAutoWake(XmlNode node, RecordingConfiguration config)
        {
            var autoWake = new AutoWake();
            autoWake.AutoWakeMode = (AutoWakeModes) GetUnsignedAttribute(node, "mode");
            autoWake.MeasureActive = GetBooleanAttribute(node, "measureActive");
            autoWake.MeasureTime = GetUnsignedAttribute(node, "measureTime");
            autoWake.WakeUpTime = GetUnsignedAttribute(node, "wakeTime");
            autoWake.WeekDayMask = GetUnsignedAttribute(node, "dayMask");
            config.AutoWake = autoWake;
        }

        /// <summary>
        /// Returns false and writes nothing when there is no auto wake; otherwise it writes the
        /// same five attributes ReadAutoWake reads and returns true.
        /// </summary>
        private bool WriteAutoWake(XmlNode root, IAutoWake autoWake)
        {
            if (autoWake == null)
            {
                return false;
            }

            XmlNode node = root.OwnerDocument.CreateElement("AutoWake");
            root.AppendChild(node);
            AddAttribute(node, "mode", (uint) autoWake.AutoWakeMode);
            AddAttribute(node, "measureActive", autoWake.MeasureActive);
            AddAttribute(node, "measureTime", autoWake.MeasureTime);
            AddAttribute(node, "wakeTime", autoWake.WakeUpTime);
            AddAttribute(node, "dayMask", autoWake.WeekDayMask);
            return true;
        }

        /// <summary>
        /// Writes one trigger. "noLog" and "maxChange" appear only when set, and only then raise
        /// the minimum file version to 624, so triggers that use neither keep the lower minimum.
        /// </summary>
        private void WriteTrigger(XmlNode root, ITrigger trigger)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Trigger");
            root.AppendChild(node);

            AddAttribute(node, "followupTime", trigger.FollowUpTime);
            AddAttribute(node, "id", trigger.Id);
            AddAttribute(node, "initialOn", trigger.InitialState);
            AddAttribute(node, "name", trigger.Name);
            if (trigger.SuppressLogEvent)
            {
                SetMinFileVersion(624);
                AddAttribute(node, "noLog", trigger.SuppressLogEvent);
            }
            if (trigger.ChangeCount > 0)
            {
                SetMinFileVersion(624);
                AddAttribute(node, "maxChange", (long)trigger.ChangeCount);
            }
            AddAttribute(node, "type", trigger.GetType().Name);

            // The OffList element is written before the OnList element.
            WriteOffList(node, trigger.OffList);
            WriteOnList(node, trigger.OnList);
        }

        private void WriteOnList(XmlNode root, IBoolExpression onList)
        {
            XmlNode node = root.OwnerDocument.CreateElement("OnList");
            root.AppendChild(node);
            WriteBoolExpression(node, onList);
        }

        private void WriteOffList(XmlNode root, IBoolExpression offList)
        {
            XmlNode node = root.OwnerDocument.CreateElement("OffList");
            root.AppendChild(node);
            WriteBoolExpression(node, offList);
        }

        /// <summary>
        /// Always appends a FilterList element and writes each filter in collection order.
        /// </summary>
        private void WriteFilter(XmlNode root, Collection<IFilter> filter)
        {
            XmlNode node = root.OwnerDocument.CreateElement("FilterList");
            root.AppendChild(node);

            foreach (IFilter flt in filter)
            {
                WriteFilter(node, flt);
            }
        }

        /// <summary>
        /// Writes the common filter attributes, then the attributes of the first matching filter
        /// kind checked below, in the order given. Only SysMsgFilter raises the minimum file
        /// version, to 800.
        /// </summary>
        private void WriteFilter(XmlNode root, IFilter filter)
        {
            XmlNode node = root.OwnerDocument.CreateElement("Filter");
            root.AppendChild(node);

            AddAttribute(node, "id", filter.Identifier);
            AddAttribute(node, "name", filter.Name);
            AddAttribute(node, "type", filter.GetType().Name);
            if (filter.Interface != null)
            {
                AddAttribute(node, "interface", filter.Interface.Id);
            }

            if (filter is RangeFilter)
            {
                WriteFilter(node, filter as RangeFilter);
            }
            else if (filter is SysMsgFilter)
            {
                WriteFilter(node, filter as SysMsgFilter);
                SetMinFileVersion(800);
            }
            else if (filter is MaskValueFilter)
            {
                WriteFilter(node, filter as MaskValueFilter);
            }
            else if (filter is StatusFilter)
            {
                WriteFilter(node, filter as StatusFilter);
            }
            else if (filter is PGFilter)
            {
                WriteFilter(node, filter as PGFilter);
            }
        }

        /// <summary>
        /// Writes the J1939 source and transport fields, then the fields of the range or source
        /// variant.
        /// </summary>
        private void WriteFilter(XmlNode node, PGFilter filter)
        {
            AddAttribute(node, "source", (long) filter.Source);
            AddAttribute(node, "sourceLast", (long) filter.SourceLast);
            AddAttribute(node, "specificSource", filter.SpecificSource);
            AddAttribute(node, "transport", filter.TransportProtocol);

            if (filter is PGRangeFilter)
            {
                WriteFilter(node, filter as PGRangeFilter);
            }
            else if (filter is PGSourceFilter)
            {
                WriteFilter(node, filter as PGSourceFilter);
            }
        }

        private void WriteFilter(XmlNode node, PGRangeFilter filter)
        {
            AddAttribute(node, "destination", (long) filter.Destination);
            AddAttribute(node, "destinationLast", (long) filter.DestinationLast);
            AddAttribute(node, "pgn", (long) filter.Pgn);
            AddAttribute(node, "pgnLast", (long) filter.PgnLast);
            AddAttribute(node, "specificDestination", filter.SpecificDestination);
            AddAttribute(node, "specificPgn", filter.SpecificPgn);
        }

        /// <summary>
        /// Adds no attributes. For a null node or filter it empties Xml with RemoveAll before
        /// throwing, with 0 or 1 giving the position of the null argument.
        /// </summary>
        private void WriteFilter(XmlNode node, PGSourceFilter filter)
        {
            if (node == null)
            {
                Xml.RemoveAll();
                throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod(), 0);
            }
            if (filter == null)
            {
                Xml.RemoveAll();
                throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod(), 1);
            }
        }


        /// <summary>
        /// Range filters store their bounds as "max" and "min".
        /// </summary>
        private void WriteFilter(XmlNode node, RangeFilter filter)
        {
            AddAttribute(node, "max", filter.Max);
            AddAttribute(node, "min", filter.Min);
        }

        /// <summary>
        /// Writes the system message type together with its bounds.
        /// </summary>
        private void WriteFilter(XmlNode node, SysMsgFilter filter)
        {
            AddAttribute(node, "sysMsgType", filter.SysMsgType);
            AddAttribute(node, "max", filter.Max);
            AddAttribute(node, "min", filter.Min);
        }

        /// <summary>
        /// Writes the mask and the value to compare against.
        /// </summary>
        private void WriteFilter(XmlNode node, MaskValueFilter filter)
        {
            AddAttribute(node, "mask", filter.Mask);
            AddAttribute(node, "value", filter.Value);
        }

        /// <summary>
        /// Writes one attribute for each CAN error or status flag of the filter.
        /// </summary>
        private void WriteFilter(XmlNode node, StatusFilter filter)
        {
            AddAttribute(node, "ackError", filter.AckError);
            AddAttribute(node, "bit0Error", filter.Bit0Error);
            AddAttribute(node, "bit1Error", filter.Bit1Error);
            AddAttribute(node, "busOff", filter.BusOff);
            AddAttribute(node, "busWarning", filter.BusWarning);
            AddAttribute(node, "crcError", filter.CrcError);
            AddAttribute(node, "formError", filter.FormError);
            AddAttribute(node, "stuffError", filter.StuffErrror);
        }

        /// <summary>
        /// Always appends a SignalList element and writes each signal into it in collection order.
        /// </summary>
        private void WriteSignals(XmlNode root, Collection<ISignal> signals)
        {
            XmlNode node = root.OwnerDocument.CreateElement("SignalList");
            root.AppendChild(node);

            foreach (ISignal signal in signals)
            {
                WriteSignal(node, signal);
            }
        }
    }
}
