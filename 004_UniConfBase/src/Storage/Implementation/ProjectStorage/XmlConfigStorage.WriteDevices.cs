/*
 * Serializes CCP, XCP and J1939 device models into attributes and child elements of a given
 * XmlNode. WriteDevice(ProtocolDevice) writes the attributes shared by protocol devices, picks the
 * CCP or XCP overload by runtime type, then adds the trigger and block-read data; the J1939
 * overload is separate. Many settings are written twice: the current value, and the value of the
 * object's Source under a "source"-prefixed attribute or inside a nested Source element. Ids for
 * DAQ lists come from the daqListsToId dictionary and the currentDaqNo counter, which persist
 * across calls. SetMinFileVersion is called when rasters or a known bus type are written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using System.Reflection;
using System.Xml.Serialization;

using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    /// <summary>
    /// This class provides the implementation of the common configuration storage interface <see cref="BaseConfig"/>
    /// for xml based configuration uniconf files. The class is able to read and write this type of files.
    /// Other classes are used to upgrade old file versions.
    /// </summary>
    public partial class XmlConfigStorage : XmlBasicStorage, IConfigStorage
    {
        #region Protocol CCP

        /// <summary>
        /// WriteDevice for <see cref="CcpDevice"/> devices
        /// </summary>
        /// <param name="node">the node, 'within' the device will be wrote</param>
        /// <param name="device">the device object</param>
        private void WriteDevice(XmlNode node, CcpDevice device)
        {
            // device.Daq is used as a CcpDaq without a null check, so a CCP device must carry a
            // CcpDaq. cdaqs is null when that DAQ has no Source or its Source is not a CcpDaq, and
            // a null cdaqs skips all source DAQ attributes further down.
            CcpDaq cdaq = device.Daq as CcpDaq;
            CcpDaq cdaqs = cdaq.Source as CcpDaq;
            // cprot is null when the protocol is not a CcpProtocol; in that case neither
            // stationAddress nor sourceStationAddress is written.
            CcpProtocol cprot = device.Protocol as CcpProtocol;
            CcpProtocol cprots = cprot != null ? cprot.Source as CcpProtocol : null;

            // Each raster and DAQ list element gets the device id as its measureDevice attribute,
            // which ties it back to this device.
            WriteRasters(node, device.Daq.Rasters, device.Id);
            WriteDaqLists(node, device.Daq.DaqLists, device.Id);

            // Passing false selects the element name OptionalCommands rather than
            // OptionalL1Commands.
            WriteOptionalCommands(node, device.Protocol.Commands, false);

            // burstMode is stored as the inverse of Alternating, so an alternating DAQ gives
            // burstMode="false".
            AddAttribute(node, "burstMode", !device.Daq.Alternating);
            // The enum is cast to uint, so the file holds its numeric value, not its name.
            AddAttribute(node, "byteOrder", (uint)device.Protocol.ByteOrder);
            AddAttribute(node, "bytesOnly", cdaq.BytesOnly);

            AddAttribute(node, "ccpVersion", (uint)device.Protocol.Version.VersionInt);
            // Only the timeout returned for argument 0 is stored.
            AddAttribute(node, "timeout", device.Protocol.GetTimeout(0));

            // The transport is used as a CcpLayer without a null check. Each nullable transport
            // setting below is written only when it has a value, so unset settings leave no
            // attribute.
            CcpLayer ccp = device.Transport as CcpLayer;

            if (ccp.MasterId != null)
            {
                AddAttribute(node, "croId", ccp.MasterId.Value);
            }

            // Written as a boolean: true only when the extension type equals Daq, false for every
            // other type.
            AddAttribute(node, "addressExtension", device.Daq.AddressExtension == AddressExtensionType.Daq);

            // ccpdaq is the same cast of device.Daq as cdaq.
            CcpDaq ccpdaq = device.Daq as CcpDaq;
            AddAttribute(node, "consistency", ccpdaq.DaqConsistency);

            if (ccp.SlaveId != null)
            {
                AddAttribute(node, "dtoId", ccp.SlaveId.Value);
            }

            if (ccp.SyncEdge != null)
            {
                // dualSync is true only when SyncEdge equals 2. Any other value, such as 1, gives
                // false, and null omits the attribute.
                AddAttribute(node, "dualSync", ccp.SyncEdge == 2);
            }

            if (ccp.Baudrate != null)
            {
                AddAttribute(node, "baudrate", ccp.Baudrate.Value);
            }

            if (ccp.BtlCycles != null)
            {
                AddAttribute(node, "btlCycles", (uint)ccp.BtlCycles);
            }

            if (!string.IsNullOrEmpty(ccp.Name))
            {
                AddAttribute(node, "name", ccp.Name);
            }

            if (ccp.SamplePoint != null)
            {
                AddAttribute(node, "samplePoint", (uint)ccp.SamplePoint);
            }

            if (ccp.SampleRate != null)
            {
                AddAttribute(node, "sampleRate", (uint)ccp.SampleRate);
            }

            if (ccp.Sjw != null)
            {
                AddAttribute(node, "sjw", (uint)ccp.Sjw);
            }

            if (ccp.Version != null)
            {
                AddAttribute(node, "version", ccp.Version);
            }

            AddAttribute(node, "pointers", device.OdtPointerAdresses);
            AddAttribute(node, "resume", ccpdaq.ResumeSupported);
            AddAttribute(node, "store", ccpdaq.StoreSupported);

            if (device.Protocol.SeedKey != null)
            {
                // The seed-key path is passed through GetRelativePath before storing. seedKeyType
                // is written only when a seed key exists and the type is greater than zero.
                AddAttribute(node, "seedKey", GetRelativePath(device.Protocol.SeedKey.ToString()));

                if (device.Protocol.SeedKeyType > 0)
                {
                    AddAttribute(node, "seedKeyType", device.Protocol.SeedKeyType);
                }
            }

            // Attribute names are one-based and keep the list position. Empty entries are skipped
            // without renumbering, so ["a", "", "c"] gives SKLib1="a" and SKLib3="c".
            for (int i = 0; i < device.Protocol.SeedKeyA2L.Count; i++)
            {
                if (!string.IsNullOrEmpty(device.Protocol.SeedKeyA2L[i]))
                {
                    string name = string.Format(CultureInfo.InvariantCulture,
                        "SKLib{0}", (i + 1));
                    AddAttribute(node, name, device.Protocol.SeedKeyA2L[i]);
                }
            }

            if (cprot != null)
            {
                AddAttribute(node, "stationAddress", cprot.StationAddress);
            }

            AddAttribute(node, "startStop", device.UseStartStopAll);
            AddAttribute(node, "status", device.UseStatus);
            AddAttribute(node, "stationId", device.NoStationId);

            // The source byte order is stored numerically, like byteOrder.
            if (device.Protocol.Source != null)
            {
                AddAttribute(node, "sourceByteOrder", (uint)device.Protocol.Source.ByteOrder);
            }

            // Mirrors the current DAQ attributes from the source CcpDaq. sourceBurstMode is
            // inverted in the same way as burstMode.
            if (cdaqs != null)
            {
                AddAttribute(node, "sourceBurstMode", !cdaqs.Alternating);
               
                AddAttribute(node, "sourceBytesOnly", cdaqs.BytesOnly);
                AddAttribute(node, "sourceDaqAddressExtension", (cdaqs.AddressExtension == AddressExtensionType.Daq));
                AddAttribute(node, "sourceDaqConsistency", cdaqs.DaqConsistency);
                AddAttribute(node, "sourceStore", cdaqs.StoreSupported);
                AddAttribute(node, "sourceResume", cdaqs.ResumeSupported);
            }

            // Mirrors the transport attributes of the source CcpLayer with the same skip-when-null
            // rules, each name prefixed with "source".
            if (ccp.Source != null)
            {
                CcpLayer scp = ccp.Source as CcpLayer;

                if (scp.MasterId != null)
                {
                    AddAttribute(node, "sourceCroId", scp.MasterId.Value);
                }

                if (scp.SlaveId != null)
                {
                    AddAttribute(node, "sourceDtoId", scp.SlaveId.Value);
                }

                if (scp.SyncEdge != null)
                {
                    AddAttribute(node, "sourceDualSync", scp.SyncEdge == 2);
                }

                if (scp.Baudrate != null)
                {
                    AddAttribute(node, "sourceBaudrate", scp.Baudrate.Value);
                }

                if (scp.BtlCycles != null)
                {
                    AddAttribute(node, "sourceBtlCycles", (uint)scp.BtlCycles);
                }

                if (!string.IsNullOrEmpty(scp.Name))
                {
                    AddAttribute(node, "sourceName", scp.Name);
                }

                if (scp.SamplePoint != null)
                {
                    AddAttribute(node, "sourceSamplePoint", (uint)scp.SamplePoint);
                }

                if (scp.SampleRate != null)
                {
                    AddAttribute(node, "sourceSampleRate", (uint)scp.SampleRate);
                }

                if (scp.Sjw != null)
                {
                    AddAttribute(node, "sourceSjw", (uint)scp.Sjw);
                }

                if (scp.Version != null)
                {
                    AddAttribute(node, "sourceVersion", scp.Version);
                }
            }

            if ((cprot != null) && (cprot.Source != null))
            {
                // This assigns cprots the same cast it already received when it was declared.
                cprots = cprot.Source as CcpProtocol;
                AddAttribute(node, "sourceStationAddress", cprots.StationAddress);
            }
        }

        /// <summary>
        /// Always creates the container element, even for an empty collection. Each command becomes
        /// a Command child whose command attribute holds the numeric value.
        /// </summary>
        private void WriteOptionalCommands(XmlNode root, Collection<uint> commands, bool level1)
        {
            XmlNode n = root.OwnerDocument.CreateElement(level1 ? "OptionalL1Commands" : "OptionalCommands");
            root.AppendChild(n);
           
            foreach (uint oc in commands)
            {
                XmlNode n2 = root.OwnerDocument.CreateElement("Command");
                n.AppendChild(n2);
                AddAttribute(n2, "command", oc);

            }
        }

        /// <summary>
        /// Writes rasters of a protocol device to xml document
        /// </summary>
        /// <param name="root">rood node, where to write the rasters</param>
        /// <param name="rasters">rasters to write</param>
        /// <param name="deviceId">id of device</param>
        private void WriteRasters(XmlNode root, IList<Raster> rasters, uint deviceId)
        {
            // The RasterList element is created even when there are no rasters, but
            // SetMinFileVersion is only called when at least one raster exists.
            XmlNode n = root.OwnerDocument.CreateElement("RasterList");
            root.AppendChild(n);
            
            if (rasters.Count > 0)
            {
                SetMinFileVersion(544);
            }

            foreach (Raster raster in rasters)
            {
                WriteRaster(n, raster, deviceId);
            }


        }

        /// <summary>
        /// Writes a single raster of a protocol device to xml doc
        /// </summary>
        /// <param name="root">the root node, where to write the element</param>
        /// <param name="raster">the raster to write</param>
        /// <param name="deviceId">id of device</param>
        private void WriteRaster(XmlNode root, Raster raster, uint deviceId)
        {
            // Writes one EcuRaster element. a2l is the inverse of UserDefined, and scalingFactor
            // holds the raster's Cycle. When the raster has a Source, its name, cycle, unit, short
            // name and number are added under source-prefixed names.
            XmlNode n = root.OwnerDocument.CreateElement("EcuRaster");
            root.AppendChild(n);

            AddAttribute(n, "id", GetRasterId(raster));
            AddAttribute(n, "name", raster.Name);
            AddAttribute(n, "number", raster.Number);
            AddAttribute(n, "a2l", !raster.UserDefined);
            AddAttribute(n, "scalingFactor", raster.Cycle);
            AddAttribute(n, "scalingUnit", raster.Unit);
            AddAttribute(n, "shortName", raster.ShortName);
            AddAttribute(n, "measureDevice", deviceId);


            if (raster.Source != null)
            {
                AddAttribute(n, "sourceName", raster.Source.Name);
                AddAttribute(n, "sourceScalingFactor", raster.Source.Cycle);
                AddAttribute(n, "sourceScalingUnit", raster.Source.Unit);
                AddAttribute(n, "sourceShortName", raster.Source.ShortName);
                AddAttribute(n, "sourceNumber", raster.Source.Number);
            }


        }

        #region DaqLists


        /// <summary>
        /// Writes the daq lists of a protocol device to xml doc
        /// </summary>
        /// <param name="root">the root node, where the elements will be added</param>
        /// <param name="daqLists">daqLists to write</param>
        /// <param name="deviceId">device id</param>
        private void WriteDaqLists(XmlNode root, IList<DaqList> daqLists, uint deviceId)
        {
            // Only CcpDaqList entries are supported. Any other DaqList type throws
            // NotImplementedException carrying this method's name, and elements already appended
            // for earlier lists stay in the document.
            XmlNode n = root.OwnerDocument.CreateElement("DaqListList");
            root.AppendChild(n);

            foreach (DaqList daqList in daqLists)
            {
                if (daqList is CcpDaqList)
                {
                    WriteDaqList(n, daqList as CcpDaqList, deviceId);
                }
                else
                {
                    throw new NotImplementedException(MethodInfo.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// This method writes Daq-Lists of type CcpDaqList to xml file.
        /// </summary>
        /// <param name="root">the node, where the Daq-list will be written to</param>
        /// <param name="daqList">the daq-list</param>
        /// <param name="deviceId">id of device</param>
        private void WriteDaqList(XmlNode root, CcpDaqList daqList, uint deviceId)
        {
            // Writes one CcpDaqList element: its raster and element references first, then its
            // attributes.
            XmlNode n = root.OwnerDocument.CreateElement("CcpDaqList");
            root.AppendChild(n);

            WriteRasterReferences(n, daqList.Rasters);
            WriteElementReferences(n, daqList.Elements);

            AddAttribute(n, "asyncAq", daqList.AsynchronousAcquisition);

            // canId and ecuDto are written only when the list's transport is DaqListCanSettings.
            // ecuDto holds DefaultCanId.
            DaqListCanSettings ll = daqList.Transport as DaqListCanSettings;
            if (ll != null)
            {
                AddAttribute(n, "canId", ll.CanId);
            }
            AddAttribute(n, "shortName", daqList.DisplayName);

            if (daqList.FirstPid != null)
            {
                AddAttribute(n, "firstPid", (uint)daqList.FirstPid);
            }

            // length is Size times 7, so a list with Size 3 is stored as length="21". sourceLength
            // uses the same rule.
            AddAttribute(n, "length", daqList.Size * 7);
            AddAttribute(n, "name", daqList.Name);
            AddAttribute(n, "number", daqList.Number);
            AddAttribute(n, "prescaler", daqList.Prescaler);
            AddAttribute(n, "a2l", !daqList.UserDefined);
            AddAttribute(n, "measureDevice", deviceId);

            if (daqList.ActiveRaster != null)
            {
                // Here scalingFactor holds the active raster's Number, unlike EcuRaster, where it
                // holds the Cycle.
                AddAttribute(n, "scalingFactor", daqList.ActiveRaster.Number);
            }

            if (ll != null)
            {
                AddAttribute(n, "ecuDto", ll.DefaultCanId);
            }

            // Repeated writes of the same list object produce the same id.
            AddAttribute(n, "id", GetDaqListId(daqList));

            // ds is non-null only when the CAN settings exist and their Source is also
            // DaqListCanSettings.
            DaqListCanSettings ds = ll != null ? ll.Source as DaqListCanSettings : null;
            if (ds != null)
            {
                AddAttribute(n, "sourceCanId", ds.CanId);
                AddAttribute(n, "sourceUseDtoOfEcu", ds.DefaultCanId);
            }

            // Source attributes for the list itself are written only when its Source is a
            // CcpDaqList.
            CcpDaqList dls = daqList.Source as CcpDaqList;
            if (dls != null)
            {
                AddAttribute(n, "sourceDisplayName", dls.DisplayName);

                if (dls.FirstPid != null)
                {
                    AddAttribute(n, "sourceFirstPid", (uint)dls.FirstPid);
                }

                AddAttribute(n, "sourceName", dls.Name);
                AddAttribute(n, "sourceLength", dls.Size * 7);
                if (dls.ActiveRaster != null)
                {
                    AddAttribute(n, "sourceScalingFactor", dls.ActiveRaster.Number);
                }


            }

        }



        /// <summary>
        /// Assigns each new list the pre-incremented currentDaqNo and returns the stored id on
        /// later calls. Starting from a counter of 0, writing lists A, B, A yields 1, 2, 1. The
        /// counter is never reset here, so numbering continues across devices.
        /// </summary>
        private uint GetDaqListId(DaqList daqList)
        {
            if (!daqListsToId.ContainsKey(daqList))
            {
                daqListsToId.Add(daqList, ++currentDaqNo);
            }

            return daqListsToId[daqList];
        }

        /// <summary>
        /// Writes raster references of DaqLists or EventLists  to xml doc
        /// </summary>
        /// <param name="root">root node, where to write the references</param>
        /// <param name="rasters">rasters to write</param>
        private void WriteRasterReferences(XmlNode root, Collection<CcpRaster> rasters)
        {
            // Raster references use the raster's Number as their id, not the value from
            // GetRasterId.
            XmlNode n = root.OwnerDocument.CreateElement("RasterList");
            root.AppendChild(n);

            foreach (Raster r in rasters)
            {
                XmlNode n2 = root.OwnerDocument.CreateElement("EcuRaster");
                n.AppendChild(n2);
                AddAttribute(n2, "id", r.Number);
            }
        }

        /// <summary>
        /// Writes element references of Daq or Evt Lists to xml doc
        /// </summary>
        /// <param name="root">root node, where to write the references</param>
        /// <param name="elements">the elements to refer</param>
        private void WriteElementReferences(XmlNode root, IList<Measurement> elements)
        {
            // Each referenced measurement becomes an Element child whose id is the measurement's
            // Identifier.
            XmlNode n = root.OwnerDocument.CreateElement("CcpElementList");
            root.AppendChild(n);

            foreach (Measurement e in elements)
            {
                XmlNode n2 = root.OwnerDocument.CreateElement("Element");
                n.AppendChild(n2);
                AddAttribute(n2, "id", e.Identifier);
            }
        }

        #endregion

        #endregion

        #region EcuDevice

        /// <summary>
        /// This method writes EcuDevices of type J1939 to xml document
        /// </summary>
        /// <param name="node">the root node to write the device</param>
        /// <param name="device">the device to write</param>
        private void WriteDevice(XmlNode node, EcuDevice device)
        {
            // The type attribute is the fixed string J1939Device, whatever the runtime class is.
            // Parameter groups are written as children before the identity attributes.
            AddAttribute(node, "type", "J1939Device");

            WriteParameterGroups(node, device.ParameterGroups);

               
            AddAttribute(node, "address", device.Address);
            AddAttribute(node, "ecuInstance", device.EcuInstance);
            AddAttribute(node, "function", device.Function);
            AddAttribute(node, "functionInstance", device.FunctionInstance);
            AddAttribute(node, "identityNumber", device.IdentityNumber);
            AddAttribute(node, "industryGroup", device.IndustryGroup);
            AddAttribute(node, "manufacturerCode", device.ManufacturerCode);
            AddAttribute(node, "vehicleSystem", device.VehicleSystem);
            AddAttribute(node, "vehicleSystemInstance", device.VehicleSystemInstance);
        }
        #endregion

        #region Protocol XCP

        /// <summary>
        /// This method writes an XCP device to xml document.
        /// </summary>
        /// <param name="node">the root node, the device will be written to</param>
        /// <param name="device">the device to serialize</param>
        private void WriteDevice(XmlNode node, XcpDevice device)
        {

            // Comment and name are written only when non-empty.
            if (!string.IsNullOrEmpty(device.Comment))
            {
                AddAttribute(node, "comment", device.Comment);
            }

            if (!string.IsNullOrEmpty(device.Name))
            {
                AddAttribute(node, "name", device.Name);
            }

            AddAttribute(node, "configId", (uint)device.ConfigId);

            // bt is written as a number only for a known bus type, and in that case
            // SetMinFileVersion is called with 800.
            if (device.BusType != eMeasureBusType.Unknown)
            {
                AddAttribute(node, "bt", (long)device.BusType);
                SetMinFileVersion(800);
            }

            if (device.SeparateInterface != null)
            {
                AddAttribute(node, "interface", device.SeparateInterface.Id);
            }

            AddAttribute(node, "connectionMode", (uint)device.ConnectionMode);
            AddAttribute(node, "log", device.LogCommunication);
            AddAttribute(node, "resume", device.Resume);
            AddAttribute(node, "retries", device.Retries);
            AddAttribute(node, "store", device.StoreConfiguration);

            // The as-casts decide at compile time which Write overload runs. If a cast fails, null
            // is passed to that overload.
            Write(node, device.Daq as XcpDaq);

            if (device.DeviceIdentification != null)
            {
                Write(node, device.DeviceIdentification);
            }

            // Protocol and DAQ are always written. Identification, segments and transport are
            // written only when present.
            Write(node, device.Protocol as XcpProtocolLayer);

            if (device.Segments != null)
            {
                Write(node, device.Segments);
            }

            if (device.Transport != null)
            {
                Write(node, device.Transport);
            }

            // The TimeCorr element is written when the level is non-zero or device parameters
            // exist, so a device with level 0 and no parameters gets no element.
            if (device.TimeCorrLevel != 0 || device.TimeCorrDevPara != null)
            {
                WriteTimeCorrelation(node, device);
            }

        }

        /// <summary>
        /// Writes a TimeCorr element with ExpSyn, ClusterId and Level. A DevPar child with clock
        /// and timestamp settings follows only when TimeCorrDevPara is set. Enums are stored as
        /// int, and Quality as uint.
        /// </summary>
        private void WriteTimeCorrelation(XmlNode parent, XcpDevice device)
        {
            XmlNode n = ElementNode(parent, "TimeCorr");
            AddAttribute(n, "ExpSyn", (int)device.ExpectedSynch);
            AddAttribute(n, "ClusterId", device.ClusterId);
            AddAttribute(n, "Level", (int)device.TimeCorrLevel);
            if (device.TimeCorrDevPara == null)
                return;
            n = ElementNode(n, "DevPar");
            AddAttribute(n, "TsRelEcu", device.TimeCorrDevPara.DaqTimestampsRelateToEcu);
            AddAttribute(n, "ClockId", device.TimeCorrDevPara.ClockID);
            AddAttribute(n, "ClSrc", (int)device.TimeCorrDevPara.ClockSource);
            AddAttribute(n, "ClRdab", (int)device.TimeCorrDevPara.Readability);
            AddAttribute(n, "SynFeat", (int)device.TimeCorrDevPara.SynchFeatures);
            AddAttribute(n, "Qual", (uint)device.TimeCorrDevPara.Quality);
            AddAttribute(n, "TTicks", device.TimeCorrDevPara.TimestampTicks);
            AddAttribute(n, "TUnit", (int)device.TimeCorrDevPara.TimestampUnit);
            AddAttribute(n, "TSize8", device.TimeCorrDevPara.TimestampSize8);
            AddAttribute(n, "MaxTs", device.TimeCorrDevPara.MaxTimestampVal);
            AddAttribute(n, "Epoch", (int)device.TimeCorrDevPara.Epoch);
        }

        private void WriteDevice(XmlNode node, ProtocolDevice device)
        {
            // The type attribute holds the runtime class name, so subclasses are recorded under
            // their own name.
            Type t = device.GetType();

            AddAttribute(node, "type", t.Name);
            AddAttribute(node, "klemme15End", device.ActiveAfterK15Off);
            AddAttribute(node, "lifeGuarding", (uint)device.LifeGuarding);
            AddAttribute(node, "shortName", device.ShortName);

            // IsAssignableFrom also routes subclasses to the matching overload, and CCP is tested
            // first. Any other type throws after the common attributes have already been added to
            // the node.
            if (typeof(CcpDevice).IsAssignableFrom(device.GetType()))
            {
                WriteDevice(node, device as CcpDevice);
            }
            else if (typeof(XcpDevice).IsAssignableFrom(device.GetType()))
            {
                WriteDevice(node, device as XcpDevice);
            }
            else
            {
                throw new NotImplementedException();
            }

            // Trigger and block-read data are written after the protocol-specific part.
            if (device.Trigger != null)
            {
                AddAttribute(node, "trigger", device.Trigger.Id);
            }

            if (device.Block != null)
            {
                Write(node, device.Block);
            }
        }

        /// <summary>
        /// Writes a BlockRead element. data holds the id from GetId for the data block. The seed
        /// key is stored through ToString directly, without GetRelativePath, unlike the CCP
        /// device's seedKey.
        /// </summary>
        private void Write(XmlNode root, BlockRead blockRead)
        {
            XmlNode n = ElementNode(root, "BlockRead");
            AddAttribute(n, "active", blockRead.Active);
            AddAttribute(n, "checksum", blockRead.ChecksumCalculation);
            AddAttribute(n, "interruptible", blockRead.Interruptible);
            AddAttribute(n, "access", (uint)blockRead.Protection);
            WriteTriggerable(n, blockRead);

            if (blockRead.DataBlock != null)
            {
                uint id1 = GetId(blockRead.DataBlock);
                AddAttribute(n, "data", id1);
            }

            if (blockRead.SeedKey != null)
            {
                AddAttribute(n, "seedKey", blockRead.SeedKey.ToString());

                if (blockRead.SeedKeyType > 0)
                {
                    AddAttribute(n, "seedKeyType", blockRead.SeedKeyType);
                }
            }
        }

        /// <summary>
        /// Stores the three identification numbers as id1 to id3.
        /// </summary>
        private void Write(XmlNode root, XcpDeviceIdentification identification)
        {
            XmlNode n = ElementNode(root, "Identification");
            AddAttribute(n, "id1", identification.IdentificationNo1);
            AddAttribute(n, "id2", identification.IdentificationNo2);
            AddAttribute(n, "id3", identification.IdentificationNo3);
        }
        #endregion

        /// <summary>
        /// Every transport gets a TransportLayer element with its runtime class name and optional
        /// name and tli. Only XcpOnCan and XcpOnEthernet get extra attributes; other transport
        /// types stop there.
        /// </summary>
        private void Write(XmlNode root, TransportLayer transport)
        {
            XmlNode n = root.OwnerDocument.CreateElement("TransportLayer");
            root.AppendChild(n);

            Type t = transport.GetType();
            AddAttribute(n, "type", t.Name);

            if (!string.IsNullOrEmpty(transport.Name))
            {
                AddAttribute(n, "name", transport.Name);
            }

            if (!string.IsNullOrEmpty(transport.TransportLayerInstance))
            {
                AddAttribute(n, "tli", transport.TransportLayerInstance);
            }

            if (typeof(XcpOnCan).IsAssignableFrom(t))
            {
                Write(n, transport as XcpOnCan);
            }
            else if (typeof(XcpOnEthernet).IsAssignableFrom(t))
            {
                Write(n, transport as XcpOnEthernet);
            }
        }

        /// <summary>
        /// Writes the Ethernet settings on the TransportLayer node itself. The source settings go
        /// into a nested Source element.
        /// </summary>
        private void Write(XmlNode node, XcpOnEthernet ethernet)
        {
            WriteAttributes(node, ethernet);

            if (ethernet.Source != null)
            {
                XmlNode n = ElementNode(node, "Source");
                WriteAttributes(n, ethernet.Source as XcpOnEthernet);
            }
        }

        /// <summary>
        /// Writes the CAN attributes, then the DAQ and event CAN-id presets, then the source
        /// settings in a nested Source element.
        /// </summary>
        private void Write(XmlNode node, XcpOnCan can)
        {
            WriteAttributes(node, can);

            Write(node, can.DaqListCanIdPreset, can.EventCanIdPreset);

            if (can.Source != null)
            {
                XmlNode n = ElementNode(node, "Source");
                WriteAttributes(n, can.Source as XcpOnCan);
            }
        }

        /// <summary>
        /// Each dictionary gets its container only when non-null and non-empty. Every entry stores
        /// its key as daqId or evtId next to the settings attributes, in the dictionary's
        /// enumeration order.
        /// </summary>
        private void Write(XmlNode node, Dictionary<uint, DaqListCanSettings> dictDaq, Dictionary<uint, DaqListCanSettings> dictEvt)
        {
            if (dictDaq != null && dictDaq.Count > 0)
            {
                XmlNode n = node.OwnerDocument.CreateElement("DaqCanIdDict");
                node.AppendChild(n);

                foreach (KeyValuePair<uint, DaqListCanSettings> entry in dictDaq)
                {
                    XmlNode p = ElementNode(n, "DaqCanId");
                    AddAttribute(p, "daqId", entry.Key);
                    WriteAttributes(p, entry.Value);
                }
            }

            if (dictEvt != null && dictEvt.Count > 0)
            {
                XmlNode n = node.OwnerDocument.CreateElement("EvtCanIdDict");
                node.AppendChild(n);

                foreach (KeyValuePair<uint, DaqListCanSettings> entry in dictEvt)
                {
                    XmlNode p = ElementNode(n, "EvtCanId");
                    AddAttribute(p, "evtId", entry.Key);
                    WriteAttributes(p, entry.Value);
                }
            }

        }

        /// <summary>
        /// The Segments element is always created. Each Segment holds its own attributes plus
        /// optional AddressMapping, Checksum, Pages and Source children, in that order.
        /// </summary>
        private void Write(XmlNode root, IList<Segment> segments)
        {
            XmlNode n = root.OwnerDocument.CreateElement("Segments");
            root.AppendChild(n);
            foreach (Segment segment in segments)
            {
                Write(n, segment);
            }
        }

        private void Write(XmlNode root, Segment segment)
        {
            XmlNode n = root.OwnerDocument.CreateElement("Segment");
            root.AppendChild(n);
            WriteAttributes(n, segment);

            if (segment.AddressMapping != null)
            {
                Write(n, segment.AddressMapping);
            }

            if (segment.Checksum != null)
            {
                Write(n, segment.Checksum);
            }

            if (segment.Pages != null)
            {
                Write(n, segment.Pages);
            }

            if (segment.Source != null)
            {
                XmlNode n2 = ElementNode(n, "Source");
                WriteAttributes(n2, segment.Source);
            }
        }

        /// <summary>
        /// Each page is written as a Page element inside one Pages container.
        /// </summary>
        private void Write(XmlNode root, IList<SegmentPage> pages)
        {
            XmlNode n = ElementNode(root, "Pages");
            foreach (SegmentPage page in pages)
            {
                Write(n, page);
            }
        }

        /// <summary>
        /// A page with a Source gets a nested Source element holding the source page's attributes.
        /// </summary>
        private void Write(XmlNode root, SegmentPage page)
        {
            XmlNode n = ElementNode(root, "Page");
            WriteAttributes(n, page);

            if (page.Source != null)
            {
                XmlNode n2 = ElementNode(n, "Source");
                WriteAttributes(n2, page.Source);
            }
        }

        /// <summary>
        /// A checksum with a Source gets a nested Source element holding the source checksum's
        /// attributes.
        /// </summary>
        private void Write(XmlNode root, Checksum checksum)
        {
            XmlNode n = ElementNode(root, "Checksum");
            WriteAttributes(n, checksum);

            if (checksum.Source != null)
            {
                XmlNode n2 = ElementNode(n, "Source");
                WriteAttributes(n2, checksum.Source);
            }
        }
    }
}
