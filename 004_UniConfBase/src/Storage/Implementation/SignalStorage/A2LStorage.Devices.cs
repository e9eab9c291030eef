/*
 * Builds the CCP and XCP device models of one A2L module from its parsed IF_DATA blocks, sharing
 * RaiseError and the errorsReported flag with the rest of the storage class. CreateCcpDevice maps
 * one ASAP1B_CCP block into one device with protocol, CAN layer, rasters and DAQ lists.
 * CreateXcpDevices walks the transport layers and calls CreateXcpDevice once per layer. That
 * method combines protocol, transport, events and DAQ lists, taking the lists either one per event
 * (dynamic) or from the file with their predefined ODTs bound to measurements. Each model object
 * is filled first and only then given a Source copy of itself, so the copy holds its final state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using A2lData = DE.Velmerix.Parser.A2L.Data;
using A2lCcp = DE.Velmerix.Parser.A2L.Data.Ccp;
using A2lXcp = DE.Velmerix.Parser.A2L.Data.Xcp;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage
{
    /// <summary>
    /// The CCP and XCP devices of an A2L module, made from its IF_DATA sections. Each element read from the
    /// file keeps a copy of itself as its Source, against which later changes are transferred.
    /// </summary>
    public sealed partial class A2LStorage
    {
        /// <summary>
        /// Suffixes appended to the module name to tell the per-layer XCP devices apart; a CAN
        /// layer gets the first, every other layer the second.
        /// </summary>
        private const string ProtocolCan = "(CAN)";
        private const string ProtocolEthernet = "(ETH)";
        /// <summary>
        /// Display names for Ethernet transports, chosen by whether the A2L layer is the TCP
        /// variant.
        /// </summary>
        private const string LayerNameUdp = "XCP on UDP";
        private const string LayerNameTcp = "XCP on TCP";

        #region CCP

        /// <summary>
        /// Returns null without building anything when the block lacks a TP_BLOB, and the caller
        /// then adds no device. Rasters or DAQ lists whose model setters throw ArgumentException
        /// are reported and skipped, and the device is still returned with the rest.
        /// </summary>
        private CcpDevice CreateCcpDevice(Module module, A2lCcp.IfDataCcp ccp, string name)
        {
            A2lCcp.TPBlob tp = ccp.TPBlob;
            if (tp == null)
            {
                RaiseError(ResSignalSource.A2lErrorIfData, module.Name);
                return null;
            }

            var device = new CcpDevice();
            device.Module = module;
            device.Name = name;
            device.Comment = module.Comment;

            // The device creates its own protocol, transport and DAQ objects; these casts fill
            // them in place rather than replacing them.
            var protocol = (CcpProtocol)device.Protocol;
            protocol.StationAddress = tp.StationAddress;
            protocol.ByteOrder = ToByteOrder(tp.ByteOrder);
            foreach (string seedKey in ccp.SeedKeyNames)
            {
                protocol.SeedKeyA2L.Add(seedKey);
            }
            foreach (byte command in tp.OptionalCommands)
            {
                device.AddOptionalCommand(command);
            }

            var layer = (CcpLayer)device.Transport;
            // The parser's CrmId and DtmId become the layer's master and slave ids, converted to
            // uint.
            layer.MasterId = (uint)tp.CrmId;
            layer.SlaveId = (uint)tp.DtmId;
            layer.Baudrate = (uint)tp.BaudRate;
            layer.SamplePoint = tp.SamplePoint;
            layer.SampleRate = tp.SampleRate;
            layer.BtlCycles = tp.BtlCycles;
            layer.Sjw = tp.Sjw;
            // as XCP's SYNC_EDGE: 1 single, 2 dual
            layer.SyncEdge = (byte)(tp.SyncEdge == A2lData.SyncEdge.Dual ? 2 : 1);

            var daq = (CcpDaq)device.Daq;
            // Only the Odt setting maps to ODT-wise address extension; every other A2L value falls
            // back to DAQ-wise.
            daq.AddressExtension = tp.AddressExtension == A2lData.AddressExtension.Odt ? AddressExtensionType.Odt : AddressExtensionType.Daq;
            daq.Alternating = tp.DaqMode == A2lData.DaqMode.Alternating;
            daq.BytesOnly = tp.BytesOnly;
            // DAQ consistency is true only for the A2L Daq value; any other consistency leaves it
            // false.
            daq.DaqConsistency = tp.Consistency == A2lData.Consistency.Daq;
            daq.ResumeSupported = tp.ResumeSupported;
            daq.StoreSupported = tp.StoreSupported;

            foreach (A2lCcp.Raster a2lRaster in ccp.Rasters)
            {
                try
                {
                    var raster = new CcpRaster(true);
                    raster.Name = a2lRaster.Name ?? string.Empty;
                    raster.ShortName = a2lRaster.ShortName ?? string.Empty;
                    raster.Number = a2lRaster.Number;
                    raster.Cycle = (uint)a2lRaster.ScalingFactor;
                    raster.Unit = (uint)a2lRaster.ScalingUnit;
                    // The Source copy is taken after all fields are set, so it records the values
                    // read from the file.
                    raster.Source = CcpRaster.Copy(raster);
                    device.AddRaster(raster);
                }
                catch (ArgumentException)
                {
                    RaiseError(ResSignalSource.A2lErrorIfData, a2lRaster.Name);
                }
            }

            // Each SOURCE becomes one DAQ list; a source without a QP_BLOB is reported and
            // skipped, and the loop goes on with the next one.
            foreach (A2lCcp.Source source in ccp.Sources)
            {
                A2lCcp.QPBlob qp = source.DaqListBlob;
                if (qp == null)
                {
                    RaiseError(ResSignalSource.A2lErrorQpMissing, source.Name);
                    continue;
                }
                try
                {
                    // The list is created against this DAQ with qp.Length passed through; if the
                    // model rejects any of the values below, the ArgumentException is caught,
                    // reported under the source name and the list is dropped.
                    var daqList = new CcpDaqList(daq, true, qp.Length);
                    daqList.Number = qp.Number;
                    daqList.Name = source.Name ?? string.Empty;
                    daqList.DisplayName = source.DisplayIdentifier;
                    daqList.FirstPid = qp.FirstPid;
                    var settings = new DaqListCanSettings();
                    settings.CanId = (uint)qp.FixedCanId;
                    settings.VariableCanId = qp.IsCanIdVariable;
                    // A fixed CAN id of 0 counts as no id given, e.g. FixedCanId 0 yields CanId 0
                    // with DefaultCanId true.
                    settings.DefaultCanId = qp.FixedCanId == 0;
                    settings.Source = settings.Copy();
                    daqList.Transport = settings;
                    // Each raster number of the QP_BLOB is looked up among daq.Rasters; every
                    // match is attached, and the first match in QP_BLOB order becomes the active
                    // raster. Numbers without a raster are ignored.
                    foreach (int number in qp.Rasters)
                    {
                        foreach (CcpRaster raster in daq.Rasters)
                        {
                            if (raster.Number == number)
                            {
                                daqList.AddRaster(raster);
                                if (daqList.ActiveRaster == null)
                                {
                                    daqList.ActiveRaster = raster;
                                }
                            }
                        }
                    }
                    // A single-rate-only source goes through RaiseError, which also marks the load
                    // as having errors, but the list is still kept.
                    if (source.SingleRateOnly)
                    {
                        RaiseError(string.Format(CultureInfo.CurrentUICulture, ResSignalSource.A2lFixedRate, source.Name), null, 0);
                    }
                    daqList.Source = CcpDaqList.Copy(daqList);
                    device.AddDaqList(daqList);
                }
                catch (ArgumentException)
                {
                    RaiseError(ResSignalSource.A2lErrorIfData, source.Name);
                }
            }

            // These copies are taken last, after all rasters and lists are in place, so they
            // describe the device as read from the file.
            daq.Source = CcpDaq.Copy(daq);
            protocol.Source = CcpProtocol.Copy(protocol);
            layer.Source = CcpLayer.Copy(layer);
            return device;
        }

        #endregion CCP

        #region XCP

        /// <summary>
        /// One XCP device per transport layer (CAN, Ethernet) of the IF_DATA; the first one also stands
        /// as the module's default XCP device.
        /// </summary>
        private List<ProtocolDevice> CreateXcpDevices(Module module, A2lXcp.IfDataXcp xcp, IList<Measurement> measurements)
        {
            var devices = new List<ProtocolDevice>();
            // Only the first layer that yields a device also produces the module's default XCP
            // device.
            bool first = true;
            foreach (A2lXcp.TransportLayer layer in xcp.TransportLayers)
            {
                // Any layer that is not XCP on CAN is named as Ethernet, e.g. a module named M
                // gives M(CAN) or M(ETH).
                string suffix = layer is A2lXcp.XcpOnCan ? ProtocolCan : ProtocolEthernet;
                XcpDevice device = CreateXcpDevice(module, xcp, layer, module.Name + suffix, measurements);
                // A layer for which no device can be built ends the loop: later layers are not
                // processed and the devices built so far are returned.
                if (device == null)
                {
                    break;
                }
                if (first)
                {
                    // its findings were reported with the device just built
                    errorsReported = false;
                    // This second build uses the plain module name and is separate from the
                    // suffixed device added below; while errorsReported is false, RaiseError drops
                    // its repeated findings without touching hasErrors.
                    module.DefaultDevices[Module.Xcp] = CreateXcpDevice(module, xcp, layer, module.Name, measurements);
                    errorsReported = true;
                    first = false;
                }
                devices.Add(device);
            }
            // An XCP block without any transport layer is reported after the loop and yields an
            // empty list.
            if (xcp.TransportLayers.Count == 0)
            {
                RaiseError(ResSignalSource.A2lErrorIfData, module.Name);
            }
            return devices;
        }

        private XcpDevice CreateXcpDevice(Module module, A2lXcp.IfDataXcp xcp, A2lXcp.TransportLayer layer, string name, IList<Measurement> measurements)
        {
            // Protocol layer and DAQ are each taken from the layer's own parameters when present,
            // otherwise from the common ones. For example, a layer that defines only its own
            // protocol layer still gets its DAQ from the common block. A missing one is reported
            // and yields null.
            A2lXcp.CommonParameters common = xcp.CommonParameters;
            A2lXcp.CommonParameters own = layer.Parameters;
            A2lXcp.ProtocolLayer a2lProtocol = own?.ProtocolLayer ?? common?.ProtocolLayer;
            A2lXcp.XcpDaq a2lDaq = own?.Daq ?? common?.Daq;
            if (a2lProtocol == null)
            {
                RaiseError(ResSignalSource.A2lErrorProtLayerMissing, module.Name);
                return null;
            }
            if (a2lDaq == null)
            {
                RaiseError(ResSignalSource.A2lErrorDaqProcMissing, module.Name);
                return null;
            }

            var device = new XcpDevice(module);
            device.Name = name;
            device.Comment = module.Comment;

            // The transport is built after the protocol because XCP on CAN also sets the
            // protocol's measurement-split flag.
            XcpProtocolLayer protocol = CreateXcpProtocol(a2lProtocol);
            device.Protocol = protocol;
            device.Transport = CreateXcpTransport(layer, protocol);

            var daq = new XcpDaq(protocol);
            // Only the Dynamic config type makes the DAQ dynamic; this decides below whether lists
            // are derived from events or read from the file.
            daq.Dynamic = a2lDaq.ConfigType == A2lXcp.DaqConfigType.Dynamic;
            daq.MaxDaq = a2lDaq.MaxDaq;
            daq.MinDaq = a2lDaq.MinDaq;
            daq.MaxEventChannels = a2lDaq.MaxEventChannel;
            // These enums are converted through their integer values, so the model enums rely on
            // the same numbering as the parser's.
            daq.AddressExtension = (AddressExtensionType)(int)a2lDaq.AddressExtension;
            daq.IdentificationField = (IdentificationFieldType)(int)a2lDaq.IdentificationField;
            // A granularity of None is taken as 1 byte; any other value is used directly as the
            // byte count.
            daq.EntrySizeGranularity = a2lDaq.OdtEntrySizeGranularity == A2lXcp.Granularity.None ? (byte)1 : (byte)a2lDaq.OdtEntrySizeGranularity;
            daq.MaxOdtEntrySize = a2lDaq.MaxOdtEntrySize;
            daq.Optimisation = (OptimisationType)(int)a2lDaq.Optimisation;
            daq.OverloadIndication = (OverloadIndicationType)(int)a2lDaq.OverloadIndication;
            // Optional A2L flags that are absent count as not supported.
            daq.PrescalerSupported = a2lDaq.PrescalerSupported ?? false;
            daq.PidOffSupported = a2lDaq.PidOffSupported ?? false;
            daq.ResumeSupported = a2lDaq.ResumeSupported ?? false;
            daq.StoreSupported = a2lDaq.StoreDaqSupported ?? false;
            daq.Alternating = a2lDaq.DaqAlternatingSupported ?? false;
            // A timestamp is attached only when one is declared with a size other than
            // NoTimeStamp; otherwise daq.Timestamp stays as the constructor set it.
            if (a2lDaq.TimeStamp != null && a2lDaq.TimeStamp.Size != A2lXcp.TimeStampSizeType.NoTimeStamp)
            {
                var timestamp = new XcpTimestamp();
                timestamp.Fixed = a2lDaq.TimeStamp.Fixed ?? false;
                timestamp.Resolution = (TimestampResolution)(int)a2lDaq.TimeStamp.Resolution;
                timestamp.Size = (byte)a2lDaq.TimeStamp.Size;
                timestamp.Ticks = a2lDaq.TimeStamp.Ticks;
                timestamp.Source = XcpTimestamp.Copy(timestamp);
                daq.Timestamp = timestamp;
            }
            device.Daq = daq;

            // Each event becomes a raster. A missing event list is treated as empty, and an event
            // the model rejects with ArgumentException is reported by name and skipped.
            foreach (A2lXcp.XcpEvent a2lEvent in a2lDaq.Events ?? new Collection<A2lXcp.XcpEvent>())
            {
                try
                {
                    daq.Add(CreateXcpRaster(a2lEvent));
                }
                catch (ArgumentException)
                {
                    RaiseError(ResSignalSource.A2lErrorIfData, a2lEvent.Name);
                }
            }

            // can stays null for Ethernet layers, which makes CreateDaqListSettings give the lists
            // no transport settings.
            var can = layer as A2lXcp.XcpOnCan;
            if (daq.Dynamic)
            {
                // dynamic DAQ: one list for each event channel
                uint number = daq.MinDaq;
                // Lists are numbered upward from MinDaq in raster order, e.g. MinDaq 2 with three
                // events yields lists 2, 3 and 4, each with its event as active raster.
                foreach (XcpRaster raster in daq.Rasters)
                {
                    var daqList = new XcpDaqList(daq, number);
                    daqList.ListType = XcpDaqListType.Daq;
                    daqList.ActiveRaster = raster;
                    daqList.PackedModeSupported = raster.PackedModeSupported;
                    daqList.Transport = CreateDaqListSettings(can, number);
                    daqList.Source = XcpDaqList.Copy(daqList);
                    daq.Add(daqList);
                    number++;
                }
            }
            else
            {
                // Static DAQ uses the DAQ_LIST entries of the file; a list rejected with
                // ArgumentException is reported under its number and skipped.
                foreach (A2lXcp.XcpDaqList a2lList in a2lDaq.DaqList ?? new Collection<A2lXcp.XcpDaqList>())
                {
                    try
                    {
                        daq.Add(CreateXcpDaqList(daq, a2lList, can, measurements));
                    }
                    catch (ArgumentException)
                    {
                        RaiseError(ResSignalSource.A2lErrorIfData, a2lList.Number.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }

            // Taken after events and lists are added, so the copy includes them.
            daq.Source = XcpDaq.Copy(daq);
            return device;
        }

        /// <summary>
        /// Fills a new protocol layer from the A2L PROTOCOL_LAYER and takes its Source copy only
        /// after the communication mode is attached.
        /// </summary>
        private static XcpProtocolLayer CreateXcpProtocol(A2lXcp.ProtocolLayer a2lProtocol)
        {
            var protocol = new XcpProtocolLayer();
            protocol.Version = new VelmerixVersion((ushort)a2lProtocol.Version);
            protocol.ByteOrder = ToByteOrder(a2lProtocol.ByteOrder);
            protocol.MaxSizeCto = a2lProtocol.MaxCto;
            protocol.MaxSizeDto = a2lProtocol.MaxDto;
            // A granularity of None leaves the model's own default address granularity untouched.
            if (a2lProtocol.AddressGranularity != A2lXcp.Granularity.None)
            {
                protocol.AddressGranularity = (byte)a2lProtocol.AddressGranularity;
            }
            // Timeouts are copied index by index up to the smaller of the two counts, so extra
            // slots on either side are ignored.
            for (int i = 0; i < A2lXcp.ProtocolLayer.TimeoutCount && i < protocol.TimeoutCount; i++)
            {
                protocol.SetTimeout(i, a2lProtocol.GetTimeout(i));
            }
            foreach (A2lXcp.CommandCode command in a2lProtocol.OptionalCommands ?? new Collection<A2lXcp.CommandCode>())
            {
                protocol.Commands.Add((uint)command);
            }
            // Level-1 commands of value None are not added.
            foreach (A2lXcp.Lev1CommandCode command in a2lProtocol.Lev1OptionalCommands ?? new Collection<A2lXcp.Lev1CommandCode>())
            {
                if (command != A2lXcp.Lev1CommandCode.None)
                {
                    protocol.Lev1Commands.Add((uint)command);
                }
            }
            // A null or empty SEED_AND_KEY function name adds nothing.
            if (!string.IsNullOrEmpty(a2lProtocol.SeedKeyFunction))
            {
                protocol.SeedKeyA2L.Add(a2lProtocol.SeedKeyFunction);
            }

            var block = a2lProtocol.CommunicationMode as A2lXcp.Block;
            var interleaved = a2lProtocol.CommunicationMode as A2lXcp.Interleaved;
            // Communication settings are created only for block or interleaved mode, and block
            // mode is checked first. Master block parameters are set only when a master block mode
            // is given.
            if (block != null || interleaved != null)
            {
                var communication = new XcpCommunication();
                if (block != null)
                {
                    communication.BlockMode = true;
                    communication.SlaveBlockSupported = block.SlaveBlockModeSupported;
                    if (block.MasterBlockMode != null)
                    {
                        communication.MasterBlockSupported = true;
                        communication.MaxBlockSize = block.MasterBlockMode.MaxBlockSize;
                        communication.MinSeparationTime = (byte)block.MasterBlockMode.MinSeparationTime;
                    }
                }
                else
                {
                    communication.InterleavedQueueSize = interleaved.QueueSize;
                }
                communication.Source = XcpCommunication.Copy(communication);
                protocol.Communication = communication;
            }

            protocol.Source = XcpProtocolLayer.Copy(protocol);
            return protocol;
        }

        /// <summary>
        /// XCP on CAN is mapped with its CAN and CAN FD timing and its per-list and per-event CAN
        /// id presets; every other layer is cast to XCP on Ethernet. Both branches end with the
        /// layer instance and a Source copy.
        /// </summary>
        private static TransportLayer CreateXcpTransport(A2lXcp.TransportLayer layer, XcpProtocolLayer protocol)
        {
            TransportLayer result;
            var can = layer as A2lXcp.XcpOnCan;
            if (can != null)
            {
                var onCan = new XcpOnCan();
                onCan.Version = new VelmerixVersion((ushort)can.Version);
                onCan.BroadcastId = can.CanIdBroadcast;
                onCan.MasterId = can.CanIdMaster;
                onCan.SlaveId = can.CanIdSlave;
                onCan.Baudrate = (uint?)can.Baudrate;
                onCan.SamplePoint = can.SamplePoint;
                onCan.SampleRate = (byte?)can.SampleRate;
                onCan.BtlCycles = can.BtlCycles;
                onCan.Sjw = can.Sjw;
                onCan.SyncEdge = (byte?)can.SyncEdge;
                onCan.MaxDlcRequired = can.MaxDlcRequired;
                onCan.MaxBusLoad = (uint?)can.MaxBusLoad;
                onCan.MeasurementSplitAllowed = can.MeasurementSplitAllowed;
                // The protocol also receives the split flag, with an absent value meaning false,
                // while the layer keeps the nullable value as read.
                protocol.MeasurementSplitAllowed = can.MeasurementSplitAllowed ?? false;
                // CAN FD settings are taken only when a CAN FD block exists; otherwise HasCanFd
                // stays as constructed.
                if (can.CanFd != null)
                {
                    onCan.HasCanFd = true;
                    onCan.CFD_MaxDlc = can.CanFd.MaxDlc;
                    onCan.CFD_Baudrate = (uint?)can.CanFd.Baudrate;
                    onCan.CFD_SamplePoint = can.CanFd.SamplePoint;
                    onCan.CFD_SecondarySamplePoint = can.CanFd.SecondarySamplePoint;
                    onCan.CFD_BtlCycles = can.CanFd.BtlCycles;
                    onCan.CFD_Sjw = can.CanFd.Sjw;
                    onCan.CFD_SyncEdge = (uint?)can.CanFd.SyncEdge;
                    onCan.CFD_MaxDlcRequired = can.CanFd.MaxDlcRequired;
                    onCan.CFD_TdcOn = can.CanFd.TdcOn;
                }
                // Presets are keyed by DAQ list or event number. Entries other than the fixed-id
                // variant are ignored, and a repeated number overwrites the earlier preset.
                foreach (A2lXcp.DaqListId id in can.DaqListCanIds)
                {
                    var canId = id as A2lXcp.DaqListCanId;
                    if (canId != null)
                    {
                        onCan.DaqListCanIdPreset[canId.Number] = CreateCanSettings(canId.Fixed, canId.Variable);
                    }
                }
                foreach (A2lXcp.EventId id in can.EventCanIds)
                {
                    var canId = id as A2lXcp.EventCanId;
                    if (canId != null)
                    {
                        onCan.EventCanIdPreset[canId.Number] = CreateCanSettings(canId.Fixed, canId.Variable);
                    }
                }
                result = onCan;
            }
            else
            {
                var ethernet = (A2lXcp.XcpOnEthernet)layer;
                var onEthernet = new XcpOnEthernet();
                onEthernet.Tcp = layer is A2lXcp.XcpOnTcp;
                onEthernet.Name = onEthernet.Tcp ? LayerNameTcp : LayerNameUdp;
                onEthernet.Version = new VelmerixVersion((ushort)ethernet.Version);
                // The IPv4 address is used when given, the IPv6 address otherwise, and the empty
                // string when neither exists.
                onEthernet.Host = ethernet.Address ?? ethernet.IPv6Address ?? string.Empty;
                onEthernet.Port = ethernet.Port;
                onEthernet.PacketAlignment = ethernet.PacketAlignment;
                result = onEthernet;
            }
            result.TransportLayerInstance = layer.LayerInstance;
            result.Source = result.Copy();
            return result;
        }

        /// <summary>
        /// An absent fixed id gives CanId 0 with DefaultCanId set, and an absent variable flag
        /// means false.
        /// </summary>
        private static DaqListCanSettings CreateCanSettings(uint? fixedId, bool? variable)
        {
            var settings = new DaqListCanSettings();
            settings.CanId = fixedId ?? 0;
            settings.DefaultCanId = fixedId == null;
            settings.VariableCanId = variable ?? false;
            return settings;
        }

        /// <summary>
        /// Looks up the CAN settings for the given DAQ list number. When several entries carry that
        /// number the last one wins, and when none does a default setting is made. Non-CAN layers
        /// get null.
        /// </summary>
        private static DaqListTransport CreateDaqListSettings(A2lXcp.XcpOnCan can, uint number)
        {
            if (can == null)
            {
                return null;
            }
            DaqListCanSettings settings = null;
            foreach (A2lXcp.DaqListId id in can.DaqListCanIds)
            {
                var canId = id as A2lXcp.DaqListCanId;
                if (canId != null && canId.Number == number)
                {
                    settings = CreateCanSettings(canId.Fixed, canId.Variable);
                }
            }
            if (settings == null)
            {
                settings = CreateCanSettings(null, null);
            }
            settings.Source = settings.Copy();
            return settings;
        }

        /// <summary>
        /// Converts one EVENT into a raster with its Source copy. An unset consistency leaves the
        /// raster's own value, and packed-mode fields are filled only when a packed-mode block
        /// exists.
        /// </summary>
        private static XcpRaster CreateXcpRaster(A2lXcp.XcpEvent a2lEvent)
        {
            var raster = new XcpRaster();
            raster.Name = a2lEvent.Name ?? string.Empty;
            raster.ShortName = a2lEvent.ShortName ?? string.Empty;
            raster.Number = a2lEvent.Number;
            raster.Cycle = a2lEvent.TimeCycle;
            raster.Unit = a2lEvent.TimeUnit;
            raster.Priority = a2lEvent.Priority;
            raster.MaxDaqList = a2lEvent.MaxDaqList;
            raster.ListType = (XcpDaqListType)(int)a2lEvent.ListType;
            if (a2lEvent.Consistency != null)
            {
                // Any given consistency other than Daq maps to Event.
                raster.Consistency = a2lEvent.Consistency == A2lXcp.XcpConsistency.Daq ? Consistency.Daq : Consistency.Event;
            }
            A2lXcp.XcpEventPacked packed = a2lEvent.PackedMode;
            if (packed != null)
            {
                raster.PackedModeSupported = true;
                raster.PMSampleCount = packed.SampleCount;
                raster.PMisElementGrouped = packed.GroupMode == A2lXcp.PackedModeGroupMode.ElementGrouped;
                raster.PMisTimestampOfFirstSample = packed.Timestamp == A2lXcp.PackedModeTimestamp.StsFirst;
                raster.PMisPackedModeMandatory = packed.Mandatory == A2lXcp.PackedModeMandatory.Mandatory;
                if (packed.AltSampleCounts != null)
                {
                    raster.PMalternativeSampleCounts = packed.AltSampleCounts.ToArray();
                }
            }
            raster.Source = XcpRaster.Copy(raster);
            return raster;
        }

        /// <summary>
        /// Builds a static DAQ list. Its event is the raster with the fixed event number, or the
        /// first raster of the DAQ when no event is fixed. If the fixed number matches no raster,
        /// ActiveRaster stays unset.
        /// </summary>
        private XcpDaqList CreateXcpDaqList(XcpDaq daq, A2lXcp.XcpDaqList a2lList, A2lXcp.XcpOnCan can, IList<Measurement> measurements)
        {
            var daqList = new XcpDaqList(daq, a2lList.Number);
            // A missing list type defaults to DAQ; MaxOdt and MaxOdtEntries default to 0 when
            // absent.
            daqList.ListType = a2lList.ListType.HasValue ? (XcpDaqListType)(int)a2lList.ListType.Value : XcpDaqListType.Daq;
            daqList.Size = a2lList.MaxOdt ?? 0;
            daqList.MaxOdtEntries = a2lList.MaxOdtEntries ?? 0;
            daqList.FirstPid = a2lList.FirstPid;
            daqList.FixedEvent = a2lList.EventFixed.HasValue;
            daqList.PackedModeSupported = a2lList.PackedModeSupported;
            foreach (Raster raster in daq.Rasters)
            {
                if (!a2lList.EventFixed.HasValue || raster.Number == a2lList.EventFixed.Value)
                {
                    daqList.ActiveRaster = raster;
                    break;
                }
            }
            daqList.Transport = CreateDaqListSettings(can, a2lList.Number);

            Collection<A2lXcp.XcpOdt> predefined = a2lList.Predefined ?? new Collection<A2lXcp.XcpOdt>();
            daqList.Predefined = predefined.Count > 0;
            // ODTs are sized by their position in the list through GetOdtSize, so index counts
            // ODTs in file order and not by their numbers.
            int index = 0;
            foreach (A2lXcp.XcpOdt a2lOdt in predefined)
            {
                OdtUsage usage = FindOdtSignals(a2lOdt, measurements);
                // The entry limit is the list's computed maximum, raised to the number of entries
                // in the file when that is larger but never beyond MaxOdtEntriesAbs; e.g. computed
                // 7 with 10 entries gives 10.
                byte maxEntries = daqList.CalculateMaxOdtEntries();
                if (maxEntries < usage.Entries.Length)
                {
                    maxEntries = (byte)Math.Min(usage.Entries.Length, XcpDaqList.MaxOdtEntriesAbs);
                }
                var odt = new Odt((byte)a2lOdt.Number, daqList.GetOdtSize(index++), maxEntries);
                for (int i = 0; i < usage.Entries.Length; i++)
                {
                    // Entries whose address matched no measurement are left out of the ODT.
                    if (usage.Signals[i] == null)
                    {
                        continue;
                    }
                    odt.AddElement(usage.Signals[i], (uint)usage.Entries[i].ElementAddress, usage.Entries[i].ElementSize);
                    var variable = usage.Signals[i] as XcpVariable;
                    if (variable != null)
                    {
                        // Only XCP variables are marked as bound to a predefined ODT; other
                        // measurement types are added but not marked.
                        variable.Predefined = true;
                    }
                }
                daqList.Add(odt);
            }

            daqList.Source = XcpDaqList.Copy(daqList);
            return daqList;
        }

        /// <summary>
        /// Finds the measurement each entry of a predefined ODT reads (by address and address extension).
        /// </summary>
        private static OdtUsage FindOdtSignals(A2lXcp.XcpOdt a2lOdt, IList<Measurement> measurements)
        {
            var usage = new OdtUsage();
            usage.Entries = new A2lXcp.XcpOdtEntry[a2lOdt.OdtEntry.Count];
            a2lOdt.OdtEntry.CopyTo(usage.Entries, 0);
            usage.Signals = new Measurement[usage.Entries.Length];
            // Each entry is compared against every measurement, and the first one with equal
            // address and address extension wins. An entry without a match keeps null at the same
            // index in Signals, which CreateXcpDaqList uses to skip it.
            for (int i = 0; i < usage.Entries.Length; i++)
            {
                foreach (Measurement measurement in measurements)
                {
                    if (measurement.Address == usage.Entries[i].ElementAddress &&
                        measurement.AddressExtension == usage.Entries[i].AddressExtension)
                    {
                        usage.Signals[i] = measurement;
                        break;
                    }
                }
            }
            return usage;
        }

        #endregion XCP

        /// <summary>
        /// Any byte order other than MSB_FIRST and LSB_FIRST, including an unset one, maps to None.
        /// </summary>
        private static Model.Protocols.ByteOrder ToByteOrder(A2lData.ByteOrder order)
        {
            switch (order)
            {
                case A2lData.ByteOrder.MsbFirst:
                    return Model.Protocols.ByteOrder.MsbFirst;
                case A2lData.ByteOrder.LsbFirst:
                    return Model.Protocols.ByteOrder.LsbFirst;
                default:
                    return Model.Protocols.ByteOrder.None;
            }
        }
    }
}
