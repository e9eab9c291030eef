/*
 * Reads CCP measurement devices and recording series from XML nodes into the configuration model.
 * For a CCP device, the protocol, DAQ and transport objects the device holds are each paired with
 * a second object stored as their Source. Plain attributes fill the held objects, and "source…"
 * attributes fill the paired ones, mostly falling back to the plain value. Several lookup tables
 * are shared across the reads: rasters per measure device, DAQ lists by id, signals, ECU
 * functions, signal sources and device modules. Lookups into signals and functions only succeed
 * for entries added before, and PDUs and frames need their container series or owning device to be
 * in the configuration already.
 */
using System.Collections.ObjectModel;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.SendGroups;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Asam = DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using J1939 = DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using Diagnose = DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Storage.Events;
using Autosar = DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;
using SystemSignals = DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals;
using System.Security.Cryptography;


namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    public partial class XmlConfigStorage : XmlBasicStorage, IConfigStorage
    {
        #region Read given recording configuration

        /// <summary>
        /// Builds a CcpDevice from one device node. The bare protocol, daq and transport variables
        /// end up as the Source of the ...Source variables, and the device holds the ...Source
        /// variables. So result.Protocol is protocolSource, and result.Daq.Source is daq. Child
        /// lists are read first, then attributes, then the device is attached to a module according
        /// to the file's format version.
        /// </summary>
        private IMeasureDevice ReadCcpDevice(XmlNode node, uint deviceId) {
            Asam.Ccp.CcpProtocol protocol = new Asam.Ccp.CcpProtocol();
            Asam.Ccp.CcpDaq daq = new Asam.Ccp.CcpDaq();
            Asam.Ccp.CcpLayer transport = new Asam.Ccp.CcpLayer();

            // Each held object gets the matching bare object as its Source, so attribute writes to
            // either variable land in one of the two halves of the pair.
            Asam.Ccp.CcpProtocol protocolSource = new Asam.Ccp.CcpProtocol() { Source = protocol };
            Asam.Ccp.CcpDaq daqSource = new Asam.Ccp.CcpDaq() { Source = daq };
            Asam.Ccp.CcpLayer transportSource = new Asam.Ccp.CcpLayer() { Source = transport };

            Asam.Ccp.CcpDevice result = new Asam.Ccp.CcpDevice() { Protocol = protocolSource, Daq = daqSource, Transport = transportSource };
            XmlNode rasterNode = null;
            XmlNode daqListNode = null;

            // Raster and DAQ list nodes are only remembered here so that they can be read in a
            // fixed order after the scan. Optional commands are read as soon as they are met.
            foreach (XmlNode xnode in node.ChildNodes) {
                if (xnode.Name == "RasterList") {
                    rasterNode=xnode;
                } else if (xnode.Name == "DaqListList") {
                    daqListNode = xnode;
                } else if (xnode.Name == "OptionalCommands") {
                    ReadOptionalCommands(xnode.ChildNodes, result);
                }
            }
            
            // Rasters are registered through GetCcpRaster under their measure device id and
            // number. A DAQ list that later names the same measure device and raster number then
            // receives this same raster object.
            if (rasterNode != null) {
                ReadRasterList(rasterNode.ChildNodes, result);
            } //endif

            // ReadProtocolDevice gets the same node and device. It runs after the rasters and
            // before the DAQ lists are attached.
            ReadProtocolDevice(node, result);

            if (daqListNode != null) {
                ReadDaqListList(daqListNode.ChildNodes, result);
            } //endif

            // The flag is stored inverted. With burstMode="true", Alternating becomes false. The
            // source default is the working burst mode, so a missing sourceBurstMode gives
            // daq.Alternating the same false.
            result.Daq.Alternating = !GetBooleanAttribute(node, "burstMode");
            daq.Alternating = !GetAttribute(node, "sourceBurstMode", !result.Daq.Alternating);

            // Both byte orders are read as numbers and cast to ByteOrder. When sourceByteOrder is
            // missing, the source protocol keeps the working byte order.
            protocolSource.ByteOrder = (ByteOrder)GetUnsignedAttribute(node, "byteOrder");
            protocol.ByteOrder = (ByteOrder)GetAttribute(node, "sourceByteOrder", (uint)protocolSource.ByteOrder);
            daqSource.BytesOnly = GetBooleanAttribute(node, "bytesOnly");
            daq.BytesOnly = GetAttribute(node, "sourceBytesOnly", daqSource.BytesOnly);

            // The CCP version is read as a number and cast to 16 bits before it becomes a
            // VelmerixVersion.
            protocolSource.Version = new Basics.VelmerixVersion((UInt16)GetUnsignedAttribute(node, "ccpVersion"));

            uint timeout = GetUnsignedAttribute(node, "timeout");
            // The timeout is set only on the held protocol, through SetTimeout with first argument
            // 0. The paired source protocol gets no timeout here.
            protocolSource.SetTimeout(0, timeout);

            // Transport settings are assigned only when their attribute exists, so the CcpLayer
            // keeps its own values otherwise. Each source value falls back to the held value only
            // when the source attribute is present but unreadable by GetAttribute.
            if (node.Attributes["croId"] != null) {
                transportSource.MasterId = GetUnsignedAttribute(node, "croId");
            } //endif
            if (node.Attributes["sourceCroId"] != null) {
                transport.MasterId = GetAttribute(node, "sourceCroId", (uint)transportSource.MasterId);
            } //endif


            // Each boolean selects AddressExtensionType 3 when true and 1 otherwise. Unlike most
            // source attributes, sourceDaqAddressExtension is read on its own with no fallback to
            // the held value.
            result.Daq.AddressExtension = (Asam.AddressExtensionType)(GetBooleanAttribute(node, "addressExtension") ? 3 : 1);
            daq.AddressExtension = (Asam.AddressExtensionType)(GetBooleanAttribute(node, "sourceDaqAddressExtension") ? 3 : 1);
            daqSource.DaqConsistency = GetBooleanAttribute(node, "consistency");           
            daq.DaqConsistency = GetAttribute(node, "sourceDaqConsistency", daqSource.DaqConsistency);

            if (node.Attributes["dtoId"] != null) {
                transportSource.SlaveId = GetUnsignedAttribute(node, "dtoId");
            } //endif
            if (node.Attributes["sourceDtoId"] != null) {
                transport.SlaveId = GetAttribute(node, "sourceDtoId", (uint)transportSource.SlaveId);                
            }

            // dualSync="true" maps to SyncEdge 2, and anything else maps to 1.
            if (node.Attributes["dualSync"] != null) {
                transportSource.SyncEdge = (byte)(GetBooleanAttribute(node, "dualSync") ? 2 : 1);
            } //endif
            if (node.Attributes["sourceDualSync"] != null) {
                // The fallback for sourceDualSync is whether the held SyncEdge equals 2. For
                // example, with dualSync="true" and an unreadable sourceDualSync, the source
                // SyncEdge also becomes 2.
                transport.SyncEdge = (byte)(GetAttribute(node, "sourceDualSync", ((int?)transportSource.SyncEdge) == 2) ? 2 : 1);
            } //endif

            if (node.Attributes["baudrate"] != null) {
                transportSource.Baudrate = GetUnsignedAttribute(node, "baudrate");
            } //endif
            if (node.Attributes["sourceBaudrate"] != null) {
                transport.Baudrate = GetAttribute(node, "sourceBaudrate", (uint)transportSource.Baudrate);
            } //endif        

            if (node.Attributes["btlCycles"] != null) {
                transportSource.BtlCycles = (byte)GetUnsignedAttribute(node, "btlCycles");
            } //endif
            if (node.Attributes["sourceBtlCycles"] != null) {
                transport.BtlCycles = (byte)GetAttribute(node, "sourceBtlCycles", (int)transportSource.BtlCycles);
            } //endif  

            // The transport name comes from the same "name" attribute that later also names the
            // device itself.
            if (node.Attributes["name"] != null) {
                transportSource.Name = GetAttribute(node, "name");
            } //endif
            if (node.Attributes["sourceName"] != null) {
                transport.Name = GetAttribute(node, "sourceName");
            } //endif  

            if (node.Attributes["samplePoint"] != null) {
                transportSource.SamplePoint = (byte)GetUnsignedAttribute(node, "samplePoint");
            } //endif
            if (node.Attributes["sourceSamplePoint"] != null) {
                transport.SamplePoint = (byte)GetAttribute(node, "sourceSamplePoint", (int)transportSource.SamplePoint);
            } //endif  

            if (node.Attributes["sampleRate"] != null) {
                transportSource.SampleRate = (byte)GetUnsignedAttribute(node, "sampleRate");
            } //endif
            if (node.Attributes["sourceSampleRate"] != null) {
                transport.SampleRate = (byte)GetAttribute(node, "sourceSampleRate", (int)transportSource.SampleRate);
            } //endif  

            if (node.Attributes["sjw"] != null) {
                transportSource.Sjw = (byte)GetUnsignedAttribute(node, "sjw");
            } //endif
            if (node.Attributes["sourceSjw"] != null) {
                transport.Sjw = (byte)GetAttribute(node, "sourceSjw", (int)transportSource.Sjw);
            } //endif  

            if (node.Attributes["version"] != null) {
                transportSource.Version = new Basics.VelmerixVersion(GetAttribute(node, "version"));
            } //endif
            if (node.Attributes["sourceVersion"] != null) {
                transport.Version = new Basics.VelmerixVersion(GetAttribute(node, "sourceVersion"));
            } //endif     

            // This uses the same "name" attribute as the transport name above.
            result.Name = GetAttribute(node, "name");
            result.OdtPointerAdresses = GetBooleanAttribute(node, "pointers");

            result.Daq.ResumeSupported = GetBooleanAttribute(node, "resume");
            // result.Daq.Source is the bare daq object, so this fills the source half. Resume
            // falls back to the held value, while sourceStore below is read without a fallback.
            result.Daq.Source.ResumeSupported = GetAttribute(node, "sourceResume", result.Daq.ResumeSupported);

            result.Daq.StoreSupported = GetBooleanAttribute(node, "store");
            result.Daq.Source.StoreSupported = GetBooleanAttribute(node, "sourceStore");

            // Seed and key data are read only when a seedKey attribute exists. GetSeedKey may
            // return null after reporting an error, which leaves SeedKey unset.
            if (node.Attributes["seedKey"] != null) {
                protocolSource.SeedKey = GetSeedKey(node);
                protocolSource.SeedKeyType = GetAttribute(node, "seedKeyType", 0);
            } //endif

            // SKLib1, SKLib2 and SKLib3 are read in that order. The collection always holds three
            // entries, whatever GetAttribute returns for absent ones.
            Collection<string> a2lPath = new Collection<string>();
            for (int i = 1; i <= 3; i++) {
                string name = String.Format(CultureInfo.InvariantCulture, "SKLib{0}", i);
                a2lPath.Add(GetAttribute(node, name));
            } //endfor
            protocolSource.SeedKeyA2L = a2lPath;

            protocolSource.StationAddress = GetUnsignedAttribute(node, "stationAddress");
            protocol.StationAddress = GetAttribute(node, "sourceStationAddress", protocolSource.StationAddress);

            result.UseStartStopAll = GetBooleanAttribute(node, "startStop");
            result.UseStatus = GetBooleanAttribute(node, "status");
            // NoStationId takes the stationId attribute as read, without inversion.
            result.NoStationId = GetBooleanAttribute(node, "stationId");
            
            // Files with format version 512 or lower carry no separate module data. For these,
            // each device gets its own new Module, and the incompatibleChanges flag is set. Newer
            // files attach the device to a module already read into deviceModule under this device
            // id.
            if (Version.VersionInt <= 512) {
                this.incompatibleChanges = true;
                result.Module = new Asam.Module();
                // The default "CCP" device is a copy taken after all attributes above were read,
                // so it mirrors the device as loaded.
                result.Module.DefaultDevices["CCP"] = (Asam.ProtocolDevice)Asam.Ccp.CcpDevice.Copy(result);
                result.Module.Devices.Add(result);
                // string.Copy gives the module its own string instances for comment and name.
                if (!string.IsNullOrEmpty(result.Comment))
                    result.Module.Comment = string.Copy(result.Comment);
                if (!string.IsNullOrEmpty(result.Name))
                    result.Module.Name = string.Copy(result.Name);
                uint source = 0;
                // The "source" attribute selects a signal source from this.sources. When no entry
                // has that key, the module stays without a SignalSource.
                source = GetUnsignedAttribute(node,"source");
                if (this.sources.ContainsKey(source)) {
                    A2LStorage s = this.sources[source] as A2LStorage;
                    result.Module.SignalSource = s;
                    s.Modules.Add(result.Module);
                }
            } else {
                // When deviceModule is null or lacks this id, the device is returned without a
                // module.
                if (deviceModule != null && deviceModule.ContainsKey(deviceId)) {
                    result.Module = (DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Module) deviceModule[deviceId];
                    result.Module.Devices.Add(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves the seedKey attribute as a path. Callers only call this when the attribute
        /// exists, so its raw value can go into the error event when resolution gives null. The
        /// null is returned, so the configuration ends up with no seed &amp; key link.
        /// </summary>
        private Uri GetSeedKey(XmlNode node) {
            Uri seedKey = GetPathAttribute(node, "seedKey");
            if (seedKey == null) {
                Events.ErrorEventArgs e = new Events.ErrorEventArgs();
                e.File = node.Attributes["seedKey"].Value;
                e.Error = "Seed & Key information could not be read. Seed & Key file will be removed from configuration. In case you require Seed & Key set link to library again.";
                OnErrorEvent(e);
            }
            return seedKey;
        }

        /// <summary>
        /// Only EcuRaster children are read. A null raster is not added to the device.
        /// </summary>
        private void ReadRasterList(XmlNodeList rasterList, Asam.Ccp.CcpDevice device) {
            foreach (XmlNode child in rasterList) {
                if (child.Name == "EcuRaster") {
                    Asam.Ccp.CcpRaster r = ReadRasterList(child);
                    if (r != null) {
                        device.AddRaster(r);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one raster into the shared raster object for its measure device and number. Each
        /// plain field is paired with a source field that falls back to the plain value, except
        /// sourceNumber, which is read without a fallback.
        /// </summary>
        private Asam.Ccp.CcpRaster ReadRasterList(XmlNode node) {
            uint number;
            // Files below format version 544 that lack a "number" attribute take the raster number
            // from "id" instead.
            if (Version.VersionInt < 544 && node.Attributes["number"] == null) {
                number = GetUnsignedAttribute(node, "id");
            } else {
                number = GetUnsignedAttribute(node, "number");
            }
            uint measureDevice = GetUnsignedAttribute(node, "measureDevice");
            Asam.Ccp.CcpRaster result = GetCcpRaster(measureDevice, number);
            // GetCcpRaster always gives a raster whose Source is another CcpRaster, so this cast
            // yields that source raster.
            Asam.Ccp.CcpRaster source = result.Source as Asam.Ccp.CcpRaster;

            bool a2l = GetBooleanAttribute(node, "a2l");
            // Rasters marked a2l="true" count as not user defined, and any other raster counts as
            // user defined.
            result.UserDefined = !a2l;

            result.Number = number;
            source.Number = GetUnsignedAttribute(node, "sourceNumber");
            result.Name = GetAttribute(node, "name");
            source.Name = GetAttribute(node, "sourceName", result.Name);
            result.Cycle = GetUnsignedAttribute(node, "scalingFactor");
            source.Cycle = GetAttribute(node, "sourceScalingFactor", result.Cycle);
            result.Unit = GetUnsignedAttribute(node, "scalingUnit");
            source.Unit = GetAttribute(node, "sourceScalingUnit", result.Unit);
            result.ShortName = GetAttribute(node, "shortName");
            source.ShortName = GetAttribute(node, "sourceShortName", result.ShortName);
            return result;
        }

        /// <summary>
        /// Returns the raster for measure device mId and raster number rId, cached in deviceRasters
        /// so that every reference gets the same object. Measure device id 0 is never cached. For
        /// example, GetCcpRaster(5, 2) twice returns one object, while GetCcpRaster(0, 2) twice
        /// returns two distinct rasters. A new raster always gets a fresh source raster.
        /// </summary>
        private Asam.Ccp.CcpRaster GetCcpRaster(uint mId, uint rId) {
            if (!deviceRasters.ContainsKey(mId) && mId != 0) {
                deviceRasters[mId] = new Dictionary<uint, Asam.Ccp.CcpRaster>();
            }
            Asam.Ccp.CcpRaster result;
            if (mId != 0 && deviceRasters[mId].ContainsKey(rId)) {
                result = deviceRasters[mId][rId];
            } else {
                result = new Asam.Ccp.CcpRaster();
                result.Source = new Asam.Ccp.CcpRaster();
                if (mId != 0) {
                    deviceRasters[mId].Add(rId, result);
                }
            }
            // Number is overwritten with rId on every call, including for cached rasters.
            result.Number = rId;
            return result;
        }

        /// <summary>
        /// Only CcpDaqList children are read. A null result is not added to the device.
        /// </summary>
        private void ReadDaqListList(XmlNodeList daqLists, Asam.Ccp.CcpDevice device) {
            foreach (XmlNode child in daqLists) {
                if (child.Name == "CcpDaqList") {
                    Asam.Ccp.CcpDaqList r = ReadDaqList(child, device);
                    if (r != null) {
                        device.AddDaqList(r);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a DAQ list and its source counterpart, both tied to the device's held Daq, plus a
        /// pair of CAN settings. Asynchronous acquisition and prescaler are set on the held list
        /// only. Source and transport are attached at the end, after rasters, elements and the
        /// active raster have been set.
        /// </summary>
        private Asam.Ccp.CcpDaqList ReadDaqList(XmlNode node, Asam.Ccp.CcpDevice device) {
            Asam.Ccp.CcpDaqList result = new Asam.Ccp.CcpDaqList(device.Daq);
            Asam.Ccp.CcpDaqList source = new Asam.Ccp.CcpDaqList(device.Daq);
            result.AsynchronousAcquisition = GetBooleanAttribute(node, "asyncAq");
            Asam.DaqListCanSettings canResult = new Asam.DaqListCanSettings();
            Asam.DaqListCanSettings canSource = new Asam.DaqListCanSettings();
            canResult.CanId = GetUnsignedAttribute(node, "canId");
            canSource.CanId = GetAttribute(node, "sourceCanId", canResult.CanId);
            result.DisplayName = GetAttribute(node, "shortName");
            source.DisplayName = GetAttribute(node, "sourceDisplayName", result.DisplayName);
            // FirstPid is set only when the attribute exists, and sourceFirstPid falls back to the
            // held FirstPid.
            if (node.Attributes["firstPid"] != null) {
                result.FirstPid = (byte)GetUnsignedAttribute(node, "firstPid");
            } //endif
            if (node.Attributes["sourceFirstPid"] != null) {
                source.FirstPid = (byte)GetAttribute(node, "sourceFirstPid", (int)result.FirstPid);
            } //endif
            result.Name = GetAttribute(node, "name");
            source.Name = GetAttribute(node, "sourceName", result.Name);
            result.Number = GetUnsignedAttribute(node, "number");
            source.Number = GetAttribute(node, "sourceNumber", result.Number);
            result.Prescaler = GetUnsignedAttribute(node, "prescaler");
            // The stored length is divided by 7 with integer division. For example, length 21
            // gives Size 3, and length 20 gives Size 2. The source size is read without a
            // fallback.
            result.Size = (byte)(GetUnsignedAttribute(node, "length") / 7);
            source.Size = (byte)(GetUnsignedAttribute(node, "sourceLength") / 7);            
            canResult.DefaultCanId = GetBooleanAttribute(node, "ecuDto");
            canSource.DefaultCanId = GetAttribute(node, "sourceUseDtoOfEcu", canResult.DefaultCanId);
            // Raster references below are resolved under this DAQ list's own measure device id,
            // not the device id passed to ReadCcpDevice.
            uint measureDevice = GetUnsignedAttribute(node, "measureDevice");
            foreach (XmlNode xn in node.ChildNodes) {
                if (xn.Name == "RasterList") {
                    foreach (XmlNode raster in xn.ChildNodes) {
                        if (raster.Name == "EcuRaster") {
                            // A raster reference uses its "id" attribute as the raster number in
                            // GetCcpRaster.
                            uint id = GetUnsignedAttribute(raster, "id");
                            result.AddRaster(this.GetCcpRaster(measureDevice, id));
                        }
                    }
                } else if (xn.Name == "CcpElementList") {
                    this.ReadCcpElements(xn.ChildNodes, result, device);
                }
            }
            // The scalingFactor attribute on a DAQ list holds a raster number. It is resolved
            // through the same cache, so the active raster is one of the device's shared rasters.
            if (node.Attributes["scalingFactor"] != null) {
                uint id = GetUnsignedAttribute(node, "scalingFactor");
                result.ActiveRaster = GetCcpRaster(measureDevice, id);
            }
            if (node.Attributes["sourceScalingFactor"] != null) {
                uint id = GetUnsignedAttribute(node, "sourceScalingFactor");
                source.ActiveRaster = GetCcpRaster(measureDevice, id);
            }
            result.UserDefined = !GetBooleanAttribute(node, "a2l");            
            // DAQ lists are registered by id for later lookup. Id 0 is not registered, and when an
            // id repeats, the first list read keeps the entry.
            uint daqId = GetUnsignedAttribute(node, "id");
            if (daqId != 0) {
                if (!idToDaqList.ContainsKey(daqId)) {
                    idToDaqList.Add(daqId, result);
                }
            } 
            result.Source = source;
            result.Transport = canResult;
            result.Transport.Source = canSource;
            return result;
        }

        /// <summary>
        /// Adds each Element whose id names an Asam.Measurement in signals. Ids that are unknown or
        /// name another signal kind are skipped without notice.
        /// </summary>
        private void ReadCcpElements(XmlNodeList elementList, Asam.Ccp.CcpDaqList daq, Asam.Ccp.CcpDevice device) {
            foreach (XmlNode child in elementList) {
                if (child.Name == "Element") {
                    uint signalId = GetUnsignedAttribute(child, "id");
                    if (signals.ContainsKey(signalId)) {
                        if (signals[signalId] is Asam.Measurement) {
                            // The DAQ list's Device is set before each added element, so it stays
                            // unset when no element matches.
                            daq.Device = device;
                            daq.AddElement(signals[signalId] as Asam.Measurement);
                        }
                    }
                }
            }
        }
        #endregion

        #region Read series

        /// <summary>
        /// Reads the Series children in document order and adds each one as soon as it is read. A
        /// PDU or frame can only find a container series or owning device that is already in the
        /// configuration at that point. Null results from unknown types or failed lookups are
        /// skipped.
        /// </summary>
        private void ReadAllSerieses(XmlNodeList seriesList, RecordingConfiguration configuration) {
            foreach (XmlNode xnode in seriesList) {
                if (xnode.Name == "Series") {
                    ISeries series = ReadSeries(xnode, configuration);
                    if (series != null) {
                        configuration.AddSeries(series);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the "type" attribute. The value is compared with the short CLR type names
        /// of the model classes, or with fixed strings for the AUTOSAR kinds. Comment, id and name
        /// are then applied in the same way to any series that was built.
        /// </summary>
        private ISeries ReadSeries(XmlNode node, RecordingConfiguration configuration) {
            ISeries result = null;
            string type = GetAttribute(node, "type");
            if (type == typeof(CanMessage).Name) {
                result = ReadCanMessage(node);
            } else if (type == typeof(Asam.Ccp.EcuFunction).Name) {
                result = ReadEcuFunction(node);
            } else if (type == typeof(J1939.ParameterGroup).Name) {
                result = ReadParameterSeries(node);
            }
            else if (type == typeof(SystemSignals.SystemMessage).Name) {
                result = ReadSystemMessage(node);
            }
            else if (type == typeof(CanSendMessage).Name) {
                result = ReadCanSendMessage(node);
            } else if (type == typeof(Diagnose.Obd2.Obd2Parameter).Name) {
                result = ReadObd2Parameter(node);
			} else if (type == "SignalPdu") {
                result = ReadPduBase(node, new Autosar.SignalPdu(), configuration);
            } else if (type == "ContainerPdu") {
                result = ReadPduBase(node, new Autosar.ContainerPdu(), configuration);
            } else if (type == "CanFrame") {
                result = ReadCanFrame(node, configuration);
            } else if (type == "EthernetFrame") {
                result = ReadEthFrame(node, configuration);            
            } else {
                // An unknown or missing type is logged, "--" stands in for a null type, and no
                // series is returned.
                LLog.Error("ReadSeries: Unknown series type: '" + (type ?? "--") + "'.");
            } //endif

            if (result != null) {
                result.Comment = GetAttribute(node, "comment");
                // The id is set here after the type-specific reader has run. ReadEcuFunction also
                // reads it itself to find its shared object.
                result.Id = GetUnsignedAttribute(node, "id");
                result.Name = GetAttribute(node, "name");
            } //endif

            return result;
        }

        //------------------

        private ISeries ReadSystemMessage(XmlNode node) {
            // A null node gives a null series. Signals are read only when the node's single child
            // is a SignalList.
            SystemSignals.SystemMessage result = null;
            if (node != null) {
                result = new SystemSignals.SystemMessage();
                result.SystemId = GetUnsignedAttribute(node, "systemId");
                if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Name == "SignalList") {
                    this.ReadSignalIdList(node, result);
                } //endif

            } //endif
            return result;
        }

        //------------------

        private ISeries ReadCanMessage(XmlNode node) {
            CanMessage result = new CanMessage();
            ReadCanMessageBasics (result, node);
            return result;
        }

        //------------------

        private void ReadCanMessageBasics(CanMessage message, XmlNode node) {
            // This part is shared by CAN messages, send messages, J1939 parameter groups and
            // AUTOSAR CAN frames, which all pass through here as CanMessage.
            message.MessageId = GetUnsignedAttribute(node, "canId");
            message.IsCanFd = GetBooleanAttribute(node, "canFd");
            message.BitrateSwitch = GetBooleanAttribute(node, "brs");
            this.ReadSignalIdList(node, message);
        }

        //------------------

        private ISeries ReadCanSendMessage(XmlNode node) {
            CanSendMessage result = new CanSendMessage();
            ReadCanMessageBasics(result, node);
            result.RemoteFrame = GetBooleanAttribute(node, "remote");
            // Without a dlc attribute, Dlc keeps the value the new CanSendMessage starts with.
            result.Dlc = GetAttribute(node, "dlc", result.Dlc);
            result.SendDelay = GetUnsignedAttribute(node, "delay");
            // Send signals are read from every SendSignals child into the message's own
            // SendSignals list.
            foreach (XmlNode child in node.ChildNodes) {
                if (child.Name == "SendSignals") {
                    ReadSendSignals(child.ChildNodes, result.SendSignals);
                }
            }
            return result;
        }

        //------------------

        private void ReadSignalIdList(XmlNode node, ISeries series) {
            // Walks every SignalList child and adds its Signal entries in document order. Constant
            // signals are built on the spot. Other entries are references looked up by id in
            // signals, and ids not found there are dropped without notice.
            foreach (XmlNode listNode in node.ChildNodes) {
                if (listNode.Name != "SignalList") {
                    continue;
                } //endif
                foreach (XmlNode signalNode in listNode.ChildNodes) {
                    if (signalNode.Name != "Signal") {
                        continue;
                    } //endif
                    if (GetAttribute(signalNode, "type") == typeof(ConstantSignal).Name) {
                        // constant signals are written in place of a reference
                        series.AddSignal(ReadConstantSignal(signalNode));
                    } else {
                        uint signalId = GetUnsignedAttribute(signalNode, "id");
                        if (signals.ContainsKey(signalId)) {
                            series.AddSignal(signals[signalId]);
                        } //endif
                    } //endif
                }
            }
        }

        //------------------

        private ISeries ReadEcuFunction(XmlNode node) {
            // a sub-function may stand later in the series list: every id gets its object at once,
            // which is filled when the series node of that id is read
            uint id = GetUnsignedAttribute(node, "id");
            // Both the function and its sub-functions come from the shared functions table. A
            // sub-function read as a placeholder here is the same object that is filled when its
            // own Series node is read later. A new top-level entry gets no Id here, and ReadSeries
            // sets it afterwards.
            if (!functions.ContainsKey(id)) {
                functions.Add(id, new Asam.Ccp.EcuFunction());
            } //endif
            Asam.Ccp.EcuFunction result = functions[id];
            foreach (XmlNode child in node.ChildNodes) {
                if (child.Name == "SeriesList") {
                    // Every child of SeriesList is taken as a sub-function reference, whatever its
                    // element name.
                    foreach (XmlNode subNode in child.ChildNodes) {
                        uint subId = GetUnsignedAttribute(subNode, "id");
                        if (!functions.ContainsKey(subId)) {
                            functions.Add(subId, new Asam.Ccp.EcuFunction() { Id = subId });
                        } //endif
                        result.AddSubFunction(functions[subId]);
                    }
                } //endif
            }
            this.ReadSignalIdList(node, result);
            return result;
        }

        private ISeries ReadParameterSeries(XmlNode node) {
            // A parameter group is read like a CAN message and adds a length.
            J1939.ParameterGroup result = new J1939.ParameterGroup();
            ReadCanMessageBasics(result, node);
            result.Length = GetUnsignedAttribute(node, "length");
            return result;
        }

        //------------------

        private ISeries ReadObd2Parameter(XmlNode node) {
            Diagnose.Obd2.Obd2Parameter result = new Diagnose.Obd2.Obd2Parameter();
            // A missing device attribute selects diagnostic device 0 in diagDevDict. The service
            // is then looked up by its "sid" in that device's Services.
            uint dev = GetAttribute(node, "device", (uint)0);
            Diagnose.Obd2.Obd2DiagDevice d = diagDevDict[dev] as Diagnose.Obd2.Obd2DiagDevice;            
            result.DiagDevice = d;
            result.Length = GetAttribute(node, "length", 0);
            result.SingleRequest = GetBooleanAttribute(node, "singleReq");
            result.PID = GetAttribute(node, "pid", 0);
            int sid = GetAttribute(node, "sid", 0);
            result.Service = d.Services[sid];
            // Signals are read only when the node's single child is a SignalList.
            if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Name == "SignalList") {
                this.ReadSignalIdList(node, result);
            } //endif
            return result;
        }        

        //------------------

        private Autosar.Pdu ReadPduBase(XmlNode node, Autosar.Pdu pdu, RecordingConfiguration configuration) {
            // Fills the given PDU and links it both ways with its container series, found by the
            // "super" id. The container must already be in the configuration. If it is not, an
            // error is logged and null is returned, so the PDU is dropped. Without an offs
            // attribute, Offset is -1.
            Autosar.Pdu result = pdu;
            uint superId = GetUnsignedAttribute(node,"super");
            Autosar.IFrameOrPdu super = configuration.FindSeries(superId) as Autosar.IFrameOrPdu;
            if (super != null) {
                result.ContainedBy = super;
                super.ContainedPdus.Add(result);
                result.HeaderType = (Autosar.ePduHeaderType)GetUnsignedAttribute(node, "hdr");
                result.HeaderId = GetAttribute(node, "hdrId", (uint)0);
                result.Offset = GetAttribute(node, "offs", -1);
                result.PayloadLength = GetAttribute(node, "pduLen", (uint)0);
                result.Secured = GetAttribute(node, "sec", false);
                if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Name == "SignalList") {
                    this.ReadSignalIdList(node, result);
                } //endif
            } else {
                LLog.Error(String.Format("ReadPduBase: ID 'super'={0} nicht gefunden.", superId));
                result = null;
            } //endif                                   
            return result;
        }

        //------------------

        private Autosar.CanFrame ReadCanFrame(XmlNode node, RecordingConfiguration configuration) {
            // A CAN frame needs its owning device, found by the "owned" id. If the device is not
            // found, an error is logged and the frame is dropped as null.
            Autosar.CanFrame result = new Autosar.CanFrame();
            uint ownerId = GetUnsignedAttribute(node, "owned");
            IMeasureDevice owner = configuration.FindDevice(ownerId);
            if (owner != null) {
                result.OwningDevice = owner;
                ReadCanMessageBasics(result, node);
            } else {
                LLog.Error(String.Format("ReadCanFrame: ID 'Owner'={0} nicht gefunden.", ownerId));
                result = null;
            } //endif
            return result;
        }

        //------------------

        private Autosar.EthernetFrame ReadEthFrame(XmlNode node, RecordingConfiguration configuration) {
            // An Ethernet frame needs its owning device. It reads origin endpoints from Orig
            // children and target endpoints from Targ children, then its signal list. If the owner
            // is not found, an error is logged and null is returned.
            Autosar.EthernetFrame result = new Autosar.EthernetFrame();
            uint ownerId = GetUnsignedAttribute(node, "owned");
            IMeasureDevice owner = configuration.FindDevice(ownerId);
            if (owner != null) {
                result.OwningDevice = owner;
                foreach (XmlNode child in node.ChildNodes) {
                    if (child.Name == "Orig") {
                        ReadEthFrameEndpointList(child, result.OrigEndpts);
                    } else if (child.Name == "Targ") {
                        ReadEthFrameEndpointList(child, result.TargEndpts);
                    } //endif
                }
                this.ReadSignalIdList(node, result);
            } else {
                LLog.Error(String.Format("ReadEthFrame: ID 'Owner'={0} nicht gefunden.", ownerId));
                result = null;
            } //endif
            return result;
        }

        /// <summary>
        /// Appends one endpoint for each EndPt child, in document order. The "prot" number is cast
        /// directly to EIpProtocol.
        /// </summary>
        private static void ReadEthFrameEndpointList(XmlNode node, IList<Autosar.EthEndpoint> eplist) {
            foreach (XmlNode epNode in node.ChildNodes) {
                if (epNode.Name == "EndPt") {
                    eplist.Add(new Autosar.EthEndpoint() {
                        IpAddr = GetAttribute(epNode, "addr"),
                        Port = GetUnsignedAttribute(epNode, "port"),
                        IpProtocol = (Autosar.EIpProtocol)GetUnsignedAttribute(epNode, "prot")
                    });
                } //endif
            }
        }
        #endregion
    }
}
