/*
 * Turns CCP and XCP ECU descriptions from the UniConf model into Rec09 records, all collected in
 * recordList through KeepRecord in the order they are written. WriteCcp and WriteXcp fill an ECU
 * record from the device's protocol, DAQ and transport settings and register its seed-and-key
 * library through WriteLibrary. They keep the ECU record and then hand each selected DAQ list to
 * WriteCcpDaq or WriteXcpDaq. Those keep a DAQ-list record and call a WriteElements overload,
 * which emits one element record per variable through WriteElement and CreateElementRecord.
 * currentDaq is set around element writing so that GetSignalNo and the XCP event-source check can
 * see the list being written. Numbering state is shared across calls: seedKeyNo for libraries,
 * protocolIds and protocolId for protocol message IDs, and predefinedCount for how many bytes of a
 * predefined list are written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;


using DE.Velmerix.Library.Ucfs.Rec09;


using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;

using SKB.Lib;



namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// Converts UniConf to Rec09 file
    /// </summary>
    public partial class Rec09Creator: IMeasureCreator, IConfigCreator, IDisposable
    {
        /// <summary>
        /// Writes CCP ECU
        /// </summary>
        /// <param name="device">ECU</param>
        /// <param name="ecuNumber">ECU number</param>
        private void WriteCcp(CcpDevice device, int ecuNumber)
        {
            // The `as` casts need Protocol, Daq and Transport to be the CCP types; any other type
            // gives null here, and the member accesses below then throw.
            CcpProtocol protocol = device.Protocol as CcpProtocol;
            CcpDaq daq = device.Daq as CcpDaq;
            CcpLayer CCP_transportLayer = device.Transport as CcpLayer;

            IRec09CcpEcuRecord ccpecu = provider.CreateCcpEcuRecord();
            IRec09CanId canid = provider.CreateCanId();
            IRec09TimeInterval interval = provider.CreateTimeInterval();

            ccpecu.ActiveAfterK15Off = device.ActiveAfterK15Off;

            ccpecu.CmdAssignment = 0;       //No MessageTriggered events for CCP in UniConf.
            ccpecu.EcuNumber = ecuNumber;

            interval.Interval = device.LifeGuarding;
            ccpecu.LifeGuardingRate = interval;
            ccpecu.Name = device.ShortName;
            ccpecu.NoStationId = device.NoStationId;
            ccpecu.Source = GetSourceInterface(device.Source);
            ccpecu.StatusCommands = device.UseStatus;
            ccpecu.SyncStart = device.UseStartStopAll;

            ccpecu.BigEndian = protocol.ByteOrder == ByteOrder.MsbFirst;
            // An explicit cast in the default unchecked context keeps only the low 16 bits of
            // StationAddress.
            ccpecu.CcpAddress = (ushort)protocol.StationAddress;
            ccpecu.CcpVersion = protocol.Version.VersionInt;

            interval = provider.CreateTimeInterval();
            // CCP uses only timeout slot 0 as its command timeout, whereas WriteXcp reads seven
            // slots.
            interval.Interval = protocol.GetTimeout(0);
            ccpecu.CmdTimeout = interval;

            // WriteLibrary keeps its own record before this ECU record is kept, so the library
            // precedes the ECU in recordList. If no library could be written, -1 is stored here.
            ccpecu.SeedAndKeyLibrary = WriteLibrary(protocol.SeedKey, protocol.SeedKeyType);

            // A missing CRO or DTO identifier is written as 0.
            canid.Id = CCP_transportLayer.MasterId ?? 0;
            ccpecu.Cro = canid;
            canid = provider.CreateCanId();
            canid.Id = CCP_transportLayer.SlaveId ?? 0;
            ccpecu.Dto = canid;

            // Two flags are inverted on the way into the record: DaqPerCycle is the negation of
            // Alternating, and OdtConsistency is the negation of DaqConsistency.
            ccpecu.DaqPerCycle = !daq.Alternating;
            ccpecu.LimitedElements = daq.BytesOnly;
            ccpecu.OdtAddressExtension = daq.AddressExtension == AddressExtensionType.Odt;
            ccpecu.OdtAddressingMode = device.OdtPointerAdresses;
            ccpecu.OdtConsistency = !daq.DaqConsistency;
            ccpecu.ResumeSupported = daq.ResumeSupported;
            // The trigger number is only written for API level 7 or higher. On lower levels
            // TriggerNumber keeps whatever value the provider's new record starts with.
            if (apiLevel >= 7)
            {
                if (device.Trigger == null)
                {
                    ccpecu.TriggerNumber = ProtocolNoTriggerSetting;
                }
                else
                {
                    // CreateTrigger is called with -1, and only the number of the returned trigger
                    // record is stored on the ECU.
                    IRec09TriggerRecord trigger = CreateTrigger(device.Trigger, -1);
                    ccpecu.TriggerNumber = trigger.Number;
                }
            }

            // The ECU record is kept before its DAQ lists, so DAQ and element records follow their
            // ECU in recordList.
            KeepRecord(ccpecu);

            //daq lists
            foreach (CcpDaqList daqList in device.Daq.DaqLists)
            {
                // Lists not flagged Used produce no records at all for CCP.
                if (daqList.Used)
                {
                    WriteCcpDaq(daqList, device);
                }
            }
        }

        /// <summary>
        /// Writes XCP ECU
        /// </summary>
        /// <param name="device">ECU</param>
        /// <param name="ecuNumber">ECU number</param>
        private void WriteXcp(XcpDevice device, int ecuNumber)
        {
            // As in WriteCcp, the device must carry XCP protocol and DAQ objects, or the later
            // member accesses on these casts throw.
            XcpProtocolLayer protocol = device.Protocol as XcpProtocolLayer;
            XcpDaq daq = device.Daq as XcpDaq;

            IRec09XcpEcuRecord xcpecu = provider.CreateXcpEcuRecord();

            xcpecu.ActiveAfterIgnitionOff = device.ActiveAfterK15Off;
            xcpecu.ConfigId = (int)device.ConfigId;
            xcpecu.ConnectionMode = (int)device.ConnectionMode;
            xcpecu.EcuAssignment = 0;
            xcpecu.EndlessRetries = (int)device.Retries;
            xcpecu.LifeGuardingRate = (int)device.LifeGuarding;

            xcpecu.Name = device.ShortName;
            // A negative ecuNumber would wrap to a large unsigned value under the unchecked cast.
            xcpecu.Number = (uint)ecuNumber;
            // The single Resume flag drives three record fields: SaveDaqConfig,
            // SaveDaqConfigUseResume and UseResume below.
            xcpecu.SaveDaqConfig = device.Resume;
            xcpecu.SaveDaqConfigUseResume = device.Resume;

            // Measurement splitting is only passed through when the DTO is at most 8 bytes. For
            // example, MaxSizeDto 64 writes false even when splitting is allowed.
            xcpecu.MeasurementSplitAllowed = (device.Protocol.MaxSizeDto <= 8) ? device.Protocol.MeasurementSplitAllowed : false;
            // This needs a CTO larger than 8 bytes and command code 199 in the command list. A
            // null command list yields false.
            xcpecu.WriteDaqMultiple = (protocol.MaxSizeCto > 8) && (protocol.Commands?.Contains(199) ?? false);

            if (device.DeviceIdentification != null)
            {
                byte num1  = (byte)(device.DeviceIdentification.IdentificationNo1 & J1939SourceMask);
                // `&` binds tighter than `|`, so num2 is (No2 & mask) combined with (No3 & mask)
                // shifted left by 8 bits.
                ushort num2 = (ushort)(device.DeviceIdentification.IdentificationNo2 & J1939SourceMask |
                            ((device.DeviceIdentification.IdentificationNo3 & J1939SourceMask) << 8));
                xcpecu.SetSlaveIdType(num1,num2);
                xcpecu.ReadStationIdentification = true;
            }
            else
            {
                xcpecu.ReadStationIdentification = false;
            }
            xcpecu.UseResume = device.Resume;

            xcpecu.AddressGranularity = protocol.AddressGranularity;
            xcpecu.MaxCto = (int)protocol.MaxSizeCto;
            xcpecu.MaxDto = (int)protocol.MaxSizeDto;

            xcpecu.SeedKeyDll = WriteLibrary(protocol.SeedKey, protocol.SeedKeyType);

            // Seven timeout slots are always written. A slot whose GetTimeout throws one of the
            // three caught exceptions stays 0, and any other exception propagates. Each value is
            // narrowed to short.
            short[] timeouts = new short[7];
            for (int i = 0; i < 7; i++)
            {
                short value = 0;
                try
                {
                    value = (short)protocol.GetTimeout(i);
                }
                catch (NotSupportedException)
                {
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                catch (IndexOutOfRangeException)
                {
                }
                timeouts[i] = value;
            }
            xcpecu.SetTimeouts(timeouts);

            TransportLayer CMD_transportLayer = device.Transport;
            // The transport type picks the branch. A transport that is neither CAN nor Ethernet
            // leaves Master, Slave, their options and TransportLayer unset.
            if (CMD_transportLayer is XcpOnCan)
            {
                XcpOnCan CMD_specific = CMD_transportLayer as XcpOnCan;
                xcpecu.Master = CMD_specific.MasterId ?? 0;
                xcpecu.MasterOptions = (uint)GetDeviceInterface(device);

                // The CanFdFrameFlag bit inside the master identifier is what marks this ECU as
                // CAN FD.
                bool bIsXcpFD = (xcpecu.Master & CanFdFrameFlag) != 0;

                if (bIsXcpFD &&  CMD_specific.CFD_Brs)
                {
                    // Shift binds tighter than `|`, so bit 30 is set on the master identifier.
                    // This happens only for FD with BRS enabled.
                    xcpecu.Master = xcpecu.Master | 1 << 30;
                }

                // Unset values default differently. On classic CAN a null MaxDlcRequired counts as
                // true, while on FD a null CFD_MaxDlcRequired counts as false.
                xcpecu.MaxDlcRequired = (!bIsXcpFD && (CMD_specific.MaxDlcRequired ?? true))
                                      || (bIsXcpFD && (CMD_specific.CFD_MaxDlcRequired ?? false));

                if (bIsXcpFD && xcpecu.MaxDlcRequired)
                {
                    // A specific DLC is written only for FD with MaxDlcRequired. It falls back to
                    // the protocol's MaxSizeDto when CFD_MaxDlc is null.
                    xcpecu.SpecificMaxDlc = (int)(CMD_specific.CFD_MaxDlc ?? device.Protocol.MaxSizeDto);
                    xcpecu.MaxDlcSpecific = true;
                }
                else
                {
                    xcpecu.MaxDlcSpecific = false;
                }

                xcpecu.Slave = CMD_specific.SlaveId ?? 0;
                // The slave side reuses the master's interface options, so both directions use the
                // same interface.
                xcpecu.SlaveOptions = xcpecu.MasterOptions;
                xcpecu.TransportLayer = 1;
            }
            else if (CMD_transportLayer is XcpOnEthernet)
            {
                xcpecu.Master = 0;
                try
                {
                    // The interface number fills the low nibble and the virtual interface number
                    // the next nibble. For example, interface 2 and virtual 1 give 2 + 16 = 18. If
                    // SeparateInterface is null the exception is logged and MasterOptions keeps
                    // its prior value.
                    xcpecu.MasterOptions = (device.SeparateInterface.InterfaceNumber & 0xF)
                                         + ((device.SeparateInterface.VirtInterfaceNumber & 0xF) << 4);
                }
                catch
                {
                    LLog.Error("WriteXCP-ECU(Ethernet): Master Interface undefined.");
                }

                xcpecu.MaxDlcRequired = false;
                xcpecu.MaxDlcSpecific = false;

                XcpOnEthernet ETH_specific = CMD_transportLayer as XcpOnEthernet;
                IPAddress sIP;
                // Only an IPv4 literal is accepted. Host names or IPv6 addresses log an error and
                // leave Slave unset.
                if (IPAddress.TryParse(ETH_specific.Host, out sIP)
                    && (sIP.AddressFamily == AddressFamily.InterNetwork))    // IPv4 Address
                {
                    // Bytes are folded most significant first, so bytes 1, 2, 3, 4 become
                    // 0x01020304.
                    UInt32 sIP4Bytes = 0;
                    foreach (byte b in sIP.GetAddressBytes())
                    {
                        sIP4Bytes <<= 8;
                        sIP4Bytes += b;
                    }
                    xcpecu.Slave = sIP4Bytes;
                }
                else
                {
                    LLog.Error("WriteXCP-ECU(Ethernet): Missing Slave IP");
                }

                try
                {
                    // The port fills the low 16 bits, and the IP protocol number goes above it: 6
                    // for TCP, 17 for UDP. For example, TCP port 5555 gives 5555 + 6 * 65536 =
                    // 398771.
                    xcpecu.SlaveOptions = (ETH_specific.Port & 0xFFFF)
                                        + (uint)(((ETH_specific.Tcp ? 6 : 17) << 16));
                }
                catch
                {
                    LLog.Error("WriteXCP-ECU(Ethernet): Slave Interface undefined.");
                }

                xcpecu.TransportLayer = 2;
                xcpecu.PacketAlignment = (int)ETH_specific.PacketAlignment;
            }

            xcpecu.AdressExtensionType = (int)daq.AddressExtension;
            xcpecu.DynamicDaqConfig = daq.Dynamic;
            xcpecu.FieldIdentificationType = (int)daq.IdentificationField;
            xcpecu.MaxOdtEntrySize = (int)daq.MaxOdtEntrySize;
            xcpecu.OdtGranularity = (int)daq.EntrySizeGranularity;
            xcpecu.OdtOptimisationType = (int)daq.Optimisation;
            xcpecu.OverloadIndicationType = (byte)daq.OverloadIndication;
            xcpecu.PidOffSupported = daq.PidOffSupported;
            xcpecu.PrescalerSupported = daq.PrescalerSupported;
            // Processor and resolution information are requested for every XCP ECU, unlike the
            // capability flags around them, which come from the DAQ model.
            xcpecu.ReadDaqProcessorInfo = true;
            xcpecu.ReadDaqResolutionInfo = true;
            xcpecu.ResumeSupported = daq.ResumeSupported;
            // Bit stimulation is reported false whenever there is no Stimulation object.
            xcpecu.StumulationSupported = (daq.Stimulation != null) && daq.Stimulation.BitStimulationSupported;
            xcpecu.TimestampSupported = daq.Timestamp != null;
            // Unlike CCP, the XCP trigger number is written regardless of apiLevel.
            if (device.Trigger == null)
            {
                xcpecu.Trigger = ProtocolNoTriggerSetting;
            }
            else
            {
                IRec09TriggerRecord trigger = CreateTrigger(device.Trigger, -1);
                xcpecu.Trigger = trigger.Number;
            }

            // This relies on enum ordering: any level above None selects a mode. Legacy gets
            // legacy correlation, and every higher level gets extended correlation plus the sync
            // state and cluster ID.
            if (device.TimeCorrLevel > eXcpTimeCorrLevel.None)
            {
                if (device.TimeCorrLevel == eXcpTimeCorrLevel.Legacy)
                {
                    xcpecu.TimeCorrelationMode = eTimeCorrelationMode.Legacy;
                }
                else
                {
                    xcpecu.TimeCorrelationMode = eTimeCorrelationMode.Extended;
                    xcpecu.DaqStartSyncState = (int)device.ExpectedSynch;
                    xcpecu.ClusterIdentifier = device.ClusterId;
                }
            }

            // The ECU record is kept before its DAQ lists, as in WriteCcp.
            KeepRecord(xcpecu);

            //daq lists
            bool bDynamic = !daq.Dynamic;
            // daqIdx numbers only non-predefined lists when the DAQ is dynamic, starting at
            // MinDaq. Other lists keep their own Number. For example, with MinDaq 2 and lists
            // [predefined #0, A, B], the numbers written are 0, 2 and 3.
            uint daqIdx = daq.MinDaq;
            foreach (XcpDaqList daqList in device.Daq.DaqLists)
            {
                //In static config this seems to be the only way to know which DAQ lists actually are used
                if (daqList.Used || bDynamic)
                {
                    // A predefined list is skipped when its predefinedCount entry is 0.
                    if (daqList.Predefined == false || predefinedCount[daqList] != 0)
                    {
                        uint myIdx = daqList.Number;
                        if ((daqList.Predefined == false) && !bDynamic)
                        {
                            myIdx = daqIdx++;   // use incrementing index
                        }
                        WriteXcpDaq(daqList, device, myIdx);
                    }
                }
            }
        }

        /// <summary>
        /// Writes seed and key library
        /// </summary>
        /// <param name="uri">Library path</param>
        /// <param name="sktype">Library type</param>
        /// <returns>Library number</returns>
        private int WriteLibrary(Uri uri, int sktype)
        {
            // -1 means no library. It is returned for a null URI, a type other than 0 or 1, or a
            // path that does not exist.
            if (uri == null || (sktype > 1) || (sktype < 0) || !File.Exists(uri.LocalPath))
            {
                return -1;
            }

            bool bUseGUID = true;
            byte[] code = File.ReadAllBytes(uri.LocalPath);
            IRec09SeedKeyRecord doc = null;

            // Type 0 stores the file bytes unchanged in a seed-key record. Type 1 goes through
            // SKBlib import and export and is then encrypted.
            if (sktype == 0)
            {
                doc = provider.CreateSeedKeyRecord();
            }
            else
            {
                SKBlib skblib = SKBlib.Import(code);
                byte[] aGuid = null;

                // bUseGUID is set to true just above, so the GUID branch runs and DllFlags below
                // becomes 1.
                if (bUseGUID)
                {
                    // Write library with GUID
                    if (dataLogger is UniCan3Logger)
                    {
                        // The GUID used as the encryption input depends on the logger: Guid3 for
                        // UniCan3Logger and Guid for every other logger.
                        aGuid = currentConfig.Guid3.ToByteArray();
                    }
                    else
                    {
                        aGuid = currentConfig.Guid.ToByteArray();
                    }

                }

                // Export rewrites code in place through ref. On failure the method returns before
                // seedKeyNo is advanced, so failed libraries consume no number.
                if (skblib.Export(ref code) == false)
                {
                    return -1;
                }

                // A non-zero result from EncryptSKB is treated as failure. The encrypted bytes
                // replace code in place.
                int result = SKBmod.EncryptSKB(code, aGuid, 4, ref code);
                if (result != 0)
                {
                    return -1;
                }

                doc = provider.CreateSKBLibraryRecord();
                ((IRec09SKBLibraryRecord)doc).DllFlags = (ushort)(bUseGUID ? 1 : 0);
            }

            // Library numbers count up from seedKeyNo and are narrowed to byte, so the 257th
            // library would get number 0 again. The returned value is that byte Id.
            doc.Id = (byte)seedKeyNo++;
            doc.SetCode(code);

            KeepRecord(doc);

            return doc.Id;
        }

        /// <summary>
        /// Writes CCP DAQ list
        /// </summary>
        /// <param name="list">DAQ list</param>
        /// <param name="ecu">ECU</param>
        private void WriteCcpDaq(CcpDaqList list, CcpDevice ecu)
        {
            // The list's Transport must be DaqListCanSettings. FirstPid must also have a value,
            // because Nullable.Value throws when it is empty.
            DaqListCanSettings daqListTransport = list.Transport as DaqListCanSettings;

            IRec09CcpDaqRecord datalist = provider.CreateCcpDaqRecord();

            datalist.Number = (int)list.Number;
            datalist.Size = (int)list.Size;
            datalist.EventChannel = (int)list.ActiveRaster.Number;
            datalist.FirstPid = (int)list.FirstPid.Value;
            datalist.Prescaler = (int)list.Prescaler;
            datalist.VariableCanId = daqListTransport.VariableCanId;

            IRec09CanId canid = provider.CreateCanId();
            canid.Id = daqListTransport.CanId;
            datalist.Dto = canid;
            datalist.DaqAssignment = 0;

            canid = provider.CreateCanId();
            // Keying by the list object keeps the protocol message ID of one list the same
            // wherever it is requested.
            canid.Id = GetProtocolMessageId(list);
            datalist.ProtocolMessage = canid;
            datalist.Name = list.Name;
            datalist.AsyncDaq = list.AsynchronousAcquisition;

            // With DefaultCanId set, the DTO identifier is replaced by the ECU's slave identifier.
            // This requires ecu.Transport to be a CanLayer.
            datalist.EcuDtoAsCanId = daqListTransport.DefaultCanId;
            if (datalist.EcuDtoAsCanId)
            {
                datalist.Dto.Id = ((CanLayer)ecu.Transport).SlaveId ?? 0;
            }
            
            KeepRecord(datalist);

            // currentDaq lets GetSignalNo attribute each element to this list. The overload also
            // sets and clears it itself.
            currentDaq = list;
            WriteElements(list.Entries, list);
            currentDaq = null;
        }

        /// <summary>
        /// Writes XCP DAQ list
        /// </summary>
        /// <param name="list">DAQ list</param>
        /// <param name="ecu">ECU</param>
        /// <param name="daqIdx">DAQ list number</param>
        private void WriteXcpDaq(XcpDaqList list, XcpDevice ecu, uint daqIdx)
        {
            XcpRaster raster = list.ActiveRaster as XcpRaster;
            XcpDaq daq = (XcpDaq)ecu.Daq;

            IRec09XcpDaqRecord xcpDaqList = provider.CreateXcpDaqRecord();
            xcpDaqList.DaqListType = (int)list.ListType;

            // The DTO identifier is chosen in priority order: a preset for this DAQ number, then a
            // preset for the raster's event number, then the list's own CAN settings. The lookup
            // uses daqIdx, which may be the renumbered index and not list.Number. Non-CAN
            // transports write no DTO identifier.
            XcpOnCan CAN_specific = ecu.Transport as XcpOnCan;
            if (CAN_specific != null)
            {
                var dtoCanId = provider.CreateCanId();

                if (CAN_specific?.DaqListCanIdPreset.ContainsKey(daqIdx) == true)
                {
                    DaqListCanSettings setting = CAN_specific.DaqListCanIdPreset[daqIdx];
                    xcpDaqList.DefaultDaqCanId = false;
                    xcpDaqList.VariableDaqCanId = setting.VariableCanId;
                    dtoCanId.Id = setting.CanId;
                    xcpDaqList.DtoIdentifier = dtoCanId;
                }
                else if (CAN_specific?.EventCanIdPreset.ContainsKey(raster.Number) == true)
                {
                    DaqListCanSettings setting = CAN_specific.EventCanIdPreset[raster.Number];
                    xcpDaqList.DefaultDaqCanId = false;
                    xcpDaqList.VariableDaqCanId = setting.VariableCanId;
                    dtoCanId.Id = setting.CanId;
                    xcpDaqList.DtoIdentifier = dtoCanId;
                }
                else
                {
                    // When no preset matches and the list has no CAN settings, DefaultDaqCanId,
                    // VariableDaqCanId and DtoIdentifier keep the provider's initial values.
                    DaqListCanSettings defaults = list.Transport as DaqListCanSettings;
                    if (defaults != null)
                    {
                        xcpDaqList.DefaultDaqCanId = defaults.DefaultCanId;
                        xcpDaqList.VariableDaqCanId = defaults.VariableCanId;
                        dtoCanId.Id = defaults.CanId;
                        xcpDaqList.DtoIdentifier = dtoCanId;
                    }
                }
            }

            xcpDaqList.DtoAssigment = 0;
            xcpDaqList.EventChannel = (byte)raster.Number;
            xcpDaqList.EventChannelConsistency = (int)raster.Consistency;
            xcpDaqList.EventChannelType = (int)raster.ListType;
            xcpDaqList.EventFixed = list.FixedEvent;
            xcpDaqList.IdFieldDisabled = list.DisableIdentification;
            xcpDaqList.Name = list.Name;
            xcpDaqList.Number = daqIdx;
            // For a dynamic DAQ, OdtSize and Size take ProtocolNoTriggerSetting narrowed to byte
            // instead of the list's values.
            xcpDaqList.OdtSize = daq.Dynamic ? (byte)ProtocolNoTriggerSetting : list.MaxOdtEntries;
            xcpDaqList.Predefined = list.Predefined;
            xcpDaqList.Prescaler = (byte)list.Prescaler;
            xcpDaqList.Priority = list.Priority;

            IRec09CanId protocolMessage = provider.CreateCanId();
            protocolMessage.Id = GetProtocolMessageId(list);
            xcpDaqList.ProtocolMessage = protocolMessage;

            xcpDaqList.Size = daq.Dynamic ? (byte)ProtocolNoTriggerSetting : list.Size;
            xcpDaqList.TimestampEnabled = list.Timestamp;
            // Without a DAQ-level Timestamp, all three timestamp fields are zeroed even if the
            // list enables timestamps.
            if (daq.Timestamp != null)
            {
                xcpDaqList.TimestampFixed = daq.Timestamp.Fixed;
                xcpDaqList.TimestampSize = (int)daq.Timestamp.Size;
                xcpDaqList.TimestampUnit = (int)daq.Timestamp.Resolution;
            }
            else
            {
                xcpDaqList.TimestampFixed = false;
                xcpDaqList.TimestampSize = 0;
                xcpDaqList.TimestampUnit = 0;
            }
            // Stimulation mode maps to direction 1 and acquisition to 0. Alternating transfer maps
            // to mode 1.
            xcpDaqList.TransferDirection = list.StimulationMode ? 1 : 0;
            xcpDaqList.TransferMode = list.AlternatingTransfer ? 1 : 0;
            xcpDaqList.Used = list.Used;
            xcpDaqList.UseResume = list.UseResume;

            // Packed mode needs support from both the list and the raster. The raster's flags then
            // choose grouped or interleaved layout and first-sample or regular timestamps.
            if (list.PackedModeSupported && raster.PackedModeSupported)
            {
                xcpDaqList.PackedMode = true;
                xcpDaqList.EventTimeCycle = (int)raster.Cycle;
                xcpDaqList.EventTimeUnit = (int)raster.Unit;

                xcpDaqList.SetPackedModeDetails(
                                raster.PMisElementGrouped ? eXcpPackedModeType.GroupedListAndEvent
                                                          : eXcpPackedModeType.InterleavedListAndEvent,
                                raster.PMisTimestampOfFirstSample ? eXcpTimestampMode.FirstSampleTimestamp
                                                                  : eXcpTimestampMode.RegularTimestamp,
                                (int)raster.PMSampleCount);
            }

            KeepRecord(xcpDaqList);

            // put out a predefined measurement if this measurement does not contain it's own one.
            if (list.Predefined)
            {
                // Predefined elements that lack a MeasureDevice are attached to this ECU. This
                // changes the model objects before their records are written.
                foreach (Measurement element in list.Elements)
                {
                    if (element.MeasureDevice == null)
                    {
                        element.MeasureDevice = ecu;
                    }
                }
            }

            currentDaq = list;
            WriteElements(list);
            currentDaq = null;
        }
        
        /// <summary>
        /// Returns the protocol message ID always the same for a certain protocol message
        /// </summary>
        /// <param name="protocolMessage">Protocol message</param>
        /// <returns>Protocol message ID</returns>
        private uint GetProtocolMessageId(object protocolMessage)
        {
            // IDs are handed out in first-seen order, starting at the current protocolId. For
            // example, if protocolId is 10, a first object gets 10, a second gets 11, and asking
            // again for the first returns 10. Because the key is the hash code, objects with equal
            // hash codes share one ID.
            int hash = protocolMessage.GetHashCode();
            uint id;
            if (protocolIds.ContainsKey(hash))
            {
                id = protocolIds[hash];
            }
            else
            {
                id = protocolId;
                protocolIds[hash] = id;
                protocolId++;
            }

            return id;
        }

        /// <summary>
        /// Writes XCP DAQ list elements
        /// </summary>
        /// <param name="list">DAQ list</param>
        private void WriteElements(XcpDaqList list)
        {
            // Every exit path resets currentDaq to null, so no list stays current after this call.
            currentDaq = list;
            XcpDaq daq = list.Daq as XcpDaq;

            if (daq == null)
            {
                currentDaq = null;
                return;
            }

            uint addr = (uint)(daq.Timestamp?.Size ?? 0u);
            uint odtStart = (uint)(daq.Timestamp?.Size ?? 0u);
            byte AG = daq.AddressGranularity;

            // Without packed mode, or with a raster that is not an XcpRaster, there is one sample
            // per element and no element grouping.
            uint maxSamples = (!list.PackedModeSupported) ? 1 : ((list.ActiveRaster as XcpRaster)?.PMSampleCount ?? 1);
            bool bElementGrouping = (!list.PackedModeSupported) ? false : ((list.ActiveRaster as XcpRaster)?.PMisElementGrouped ?? false);

            List<IRec09SignalRecord> sGroup = new List<IRec09SignalRecord>();
            int predefinedElementIdx = 0;

            // addr runs across all ODTs of the list, while odtPosition restarts for each ODT to
            // measure its own used length.
            foreach (Odt odt in list.Odts)
            {
                uint odtPosition = odtStart;
                uint usableSize = odt.UsableSizeAG(AG);
                sGroup.Clear();

                foreach (OdtEntry entry in odt.Entries)
                {
                    // For a predefined list, writing stops as soon as the running byte total
                    // equals its predefinedCount. For example, with count 6 and entries of 4, 2
                    // and 2 bytes, the total reaches 6 before the third entry, which returns.
                    if ((predefinedCount.ContainsKey(list))
                        && (predefinedCount[list] == predefinedElementIdx))
                    {
                        currentDaq = null;
                        return;
                    }

                    bool multiSampleLinking = false;
                    // Records are written only when the entry starts at its first variable's
                    // address. Other entries still advance the address and byte counters below.
                    if ((entry.Variables.Count > 0)
                        && (entry.Address == entry.Variables[0].Address))
                    {
                        multiSampleLinking = false; // each VAR begins a new multisample group
                        foreach (Measurement variable in entry.Variables)
                        {
                            IRec09SignalRecord sRec = null;

                            if (variable is IndexedMeasurement)
                            {
                                IndexedMeasurement index = variable as IndexedMeasurement;
                                sRec = WriteElement(index, multiSampleLinking);
                            }
                            else if (variable is XcpVariable)
                            {
                                XcpVariable xcpvar = variable as XcpVariable;
                                sRec = WriteElement(xcpvar, multiSampleLinking);
                            }

                            // The signal offset is in bits: DataOffset plus 8 times the byte
                            // address. For example, addr 4 and DataOffset 3 give 35.
                            if (bUnifGrpNo)
                            {
                                IRec09SignalType sType = GetSignalType(variable);
                                sType.Offset = (int)(variable.DataOffset + 8 * addr);
                                sRec.SignalType = sType;

                                if (maxSamples > 1)
                                {
                                    // This element belongs to a multisample group
                                    sRec.MultiSampleSignal = true;
                                    if (bElementGrouping)
                                    {
                                        // In grouped layout, consecutive samples of one element
                                        // lie one entry apart, so the sample offset is the entry
                                        // size in bits.
                                        sRec.MultiSampleOffset = (int)(8 * entry.Size);
                                    }
                                    sGroup.Add(sRec);
                                }
                            }
                            multiSampleLinking = true; // VAR, except first, link to previous one(s)
                        }
                    }

                    // Grouped layout reserves room for every sample of an entry. For example, a
                    // 2-byte entry with 4 samples advances 8 bytes when grouped and 2 bytes when
                    // interleaved.
                    uint increment = entry.Size * (uint)(bElementGrouping ? maxSamples : 1);
                    addr += increment;
                    odtPosition += increment;

                    if (predefinedCount.ContainsKey(list))
                    {
                        predefinedElementIdx += (int)entry.Size;
                    }
                } // for all ODT entries

                if ((sGroup.Count > 0) && !bElementGrouping) // else: set in call
                {
                    // In interleaved layout one sample spans the whole used ODT, so each
                    // multi-sample record gets that length in bits. For example, odtStart 4 and
                    // odtPosition 10 give 48.
                    int offset = (int)(8 * (odtPosition - odtStart)); // adapt group size to ODT length
                    foreach (IRec09SignalRecord sMulti in sGroup)
                    {
                        sMulti.MultiSampleOffset = offset;
                    }
                }

                // Padding to the usable ODT size keeps the next ODT's addresses aligned to a full
                // ODT. For example, usable size 8 with position 6 adds 2.
                if (odtPosition < usableSize) // Fill-up to have a full ODT.
                {
                    addr += usableSize - odtPosition;
                }

                odtStart = 0;
                sGroup.Clear();
            } // for all Odt

            currentDaq = null;
        }


        /// <summary>
        /// Writes CCP/XCP DAQ list elements
        /// </summary>
        /// <param name="odtEntries">ODT entries</param>
        /// <param name="list">DAQ list</param>
        private void WriteElements(IList<OdtEntry> odtEntries, DaqList list)
        {
            // This overload computes no signal offsets or multi-sample data. It only emits element
            // records and applies the predefined byte cutoff.
            int predefinedElementIdx = 0;
            currentDaq = list;
            foreach (OdtEntry odtEntry in odtEntries)
            {
                if ((predefinedCount.ContainsKey(list))
                    && (predefinedCount[list] == predefinedElementIdx))
                {
                    currentDaq = null;
                    return;
                }

                // The first variable of an entry is written unlinked and each later one is linked
                // to it through UsePrevious. This flag is not reset between entries, so once set
                // it stays true.
                bool alreadyAddress = false;
                if ((odtEntry.Variables.Count > 0)
                    && (odtEntry.Address == odtEntry.Variables[0].Address))
                {
                    foreach (Measurement variable in odtEntry.Variables)
                    {
                        if (variable is IndexedMeasurement)
                        {
                            IndexedMeasurement index = variable as IndexedMeasurement;
                            WriteElement(index, alreadyAddress);
                        }
                        else if (variable is CcpVariable)
                        {
                            CcpVariable ccpvar = variable as CcpVariable;
                            WriteElement(ccpvar, alreadyAddress);
                        }
                        alreadyAddress = true;
                    }

                    if (predefinedCount.ContainsKey(list))
                    {
                        predefinedElementIdx += (int)odtEntry.Size;
                    }
                }

            }
            currentDaq = null;
        }

        /// <summary>
        /// Writes element in DAQ list
        /// </summary>
        /// <param name="index">Indexed variable</param>
        /// <param name="linkToPrevious">Link to previous</param>
        /// <returns>Signal Record</returns>
        private IRec09SignalRecord WriteElement(IndexedMeasurement index, bool linkToPrevious)
        {
            IRec09SignalRecord result = null;
            IRec09ProtocolRecord protocolRecord = null;
            if (index.Signal is CcpVariable)
            {
                CcpVariable ccpVariable = index.Signal as CcpVariable;
                IRec09CcpElementRecord doc = CreateElementRecord(ccpVariable, linkToPrevious);
                // The element address is shifted by Index * Size. For example, base 0x1000 with
                // index 3 and size 4 becomes 0x100C.
                doc.SetAddress(doc.Address + (uint)(index.Index * index.Size), doc.AddressExtension);
                doc.SignalAssignment = GetSignalNo(index, currentDaq);
                protocolRecord = doc;
            }
            if (index.Signal is XcpVariable)
            {
                XcpVariable xcpVariable = index.Signal as XcpVariable;
                IRec09XcpElementRecord doc = CreateElementRecord(xcpVariable, linkToPrevious);
                doc.SetAddress(doc.Address + (uint)(index.Index * index.Size), doc.AddressExtension);
                doc.SignalAssignment = GetSignalNo(index, currentDaq);
                protocolRecord = doc;
                // Only the XCP branch returns a signal record. A CCP indexed element returns null.
                // The signal number here is used for the lookup without the 4095 mask applied in
                // the XCP WriteElement.
                result = signals[doc.SignalAssignment];
            }

            if (protocolRecord != null)
            {
                KeepRecord(protocolRecord);
            }
            return result;
        }

        /// <summary>
        /// Writes element in CCP DAQ list
        /// </summary>
        /// <param name="variable">Protocol variable</param>
        /// <param name="linkToPrevious">Link to previous</param>
        private void WriteElement(CcpVariable variable, bool linkToPrevious)
        {
            IRec09CcpElementRecord doc = CreateElementRecord(variable, linkToPrevious);
            doc.SignalAssignment = GetSignalNo(variable, currentDaq);
            KeepRecord(doc);
        }


        /// <summary>
        /// Writes element in XCP DAQ list
        /// </summary>
        /// <param name="variable">Protocol variable</param>
        /// <param name="linkToPrevious">Link to previous</param>
        /// <returns>Signal record</returns>
        private IRec09SignalRecord WriteElement(XcpVariable variable, bool linkToPrevious)
        {
            IRec09XcpElementRecord doc = CreateElementRecord(variable, linkToPrevious);
            // Only the low 12 bits of the signal number are kept and used for the signals lookup.
            // For example, 4097 becomes 1.
            doc.SignalAssignment = GetSignalNo(variable, currentDaq) & 4095;
            IRec09SignalRecord signalRecord = signals[doc.SignalAssignment];
            // The element is marked event-based when any user of the variable is a
            // ProtocolEvChannel bound to currentDaq. This requires currentDaq to be set by the
            // caller.
            doc.EventBasedSource = variable.UsedBy.Any(x => (x is ProtocolEvChannel chan) && (chan.List == currentDaq));
            KeepRecord(doc);
            return signalRecord;
        }

        /// <summary>
        /// Creates XCP element record
        /// </summary>
        /// <param name="variable">Protocol variable</param>
        /// <param name="linkToPrevious">Link to previous</param>
        /// <returns>New record</returns>
        private IRec09XcpElementRecord CreateElementRecord(XcpVariable variable, bool linkToPrevious)
        {
            IRec09XcpElementRecord doc = provider.CreateXcpElementRecord();
            if (linkToPrevious)
            {
                doc.UsePrevious = true;
            }
            doc.XcpType = GetSignalType(variable);
            // The address is narrowed to uint and the extension to byte for the record.
            doc.SetAddress((uint)variable.Address, (byte)variable.AddressExtension);
            doc.Size = (int)variable.ElementSize;
            doc.Name = variable.Name;
            doc.BitOffset = ProtocolNoTriggerSetting; // Autovalue!
            return doc;
        }

        /// <summary>
        /// Creates CCP element record
        /// </summary>
        /// <param name="variable">Protocol variable</param>
        /// <param name="linkToPrevious">Link to previous</param>
        /// <returns>New record</returns>
        private IRec09CcpElementRecord CreateElementRecord(CcpVariable variable, bool linkToPrevious)
        {
            IRec09CcpElementRecord doc = provider.CreateCcpElementRecord();
            if (linkToPrevious)
            {
                doc.UsePrevious = true;
            }
            doc.CcpType = GetSignalType(variable);
            doc.SetAddress(variable.Address, (byte)variable.AddressExtension);
            doc.Size = (int)variable.ElementSize;
            doc.Name = variable.Name;
            return doc;
        }

        /// <summary>
        /// Puts record to list
        /// </summary>
        /// <param name="record">Measurement record</param>
        private void KeepRecord(IRec09Record record)
        {
            if (record == null)
            {
                return;
            }
            // The timestamp is set before the record joins recordList, whose order is the order of
            // KeepRecord calls. A null record is ignored.
            SetTimestamp(record);
            recordList.Add(record);
        }
    }
}
