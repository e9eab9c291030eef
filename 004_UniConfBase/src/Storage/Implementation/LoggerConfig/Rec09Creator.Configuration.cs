/*
 * Builds a Rec09 logger configuration from a recording configuration and writes it to a stream as
 * a sequence of records. WriteConfiguration creates the master record and then walks the
 * interfaces, groups, outputs, protocol devices, send groups and triggers. While it does so it
 * fills shared lookup collections such as channels, signals, conditions, trigger, pduSysIds and
 * pduFrameDict, which later passes fix up and emit. Helpers such as GetIdentifier and
 * GetPduSysMessageId assign identifiers while records are built, and Init resets the counters and
 * collections to their starting values. Once the firmware level is set on the master record, the
 * collected records go to the shared stream member. WriteMeta opens its own stream, writes the
 * stream properties and the attribute records, and then closes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.UniConf.Base.Helpers;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;

using Protocol = DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage.Protocol;
using DE.Velmerix.UniConf.Base.Model.Trigger;
using ICSharpCode.SharpZipLib.BZip2;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    // ---------------------------------------------------------------
    // Der Creator erlaubt das Erstellen einer Geräte-Konfiguration 
    // in, bzw. ueber einen Container (Factory). 
    // Dabei wird eine Rec09-Konfiguration erzeugt.
    // ---------------------------------------------------------------
    public partial class Rec09Creator : IMeasureCreator, IConfigCreator, System.IDisposable
    {
        /// <summary>
        /// Writes the header properties that precede the records in the stream. It reads the logger
        /// from the class member, not from a parameter, so that member must be set before WriteMeta
        /// calls this.
        /// </summary>
        private void SetStreamProperties()
        {
            //  Die folgenden Stream-Properties stehen vor den Datensätzen im Stream:
            //      DeviceType : UniCan2 oder SSL
            //      UUID : Guid des Devices
            //      Version : 
            //      KeyUpdateImmediately
            //      KeyUpdateDataDelete

            int lDevTyp = (dataLogger is SslLogger) ? 1 : 0; // UC2 ist default
            // Device type code: SslLogger gives 1, UniCan3Logger gives 3, and any other logger
            // keeps the default of 0.
            if (dataLogger is UniCan3Logger)
            {
                lDevTyp = 3;
            }
            // The logger's own configuration takes precedence, and the project configuration is
            // used only when the logger has none.
            RecordingConfiguration lConfig = dataLogger.Configuration != null ? dataLogger.Configuration : dataLogger.Project.Configuration;

            // Determine DeviceType
            IUcfsWordProperty lDeviceTypeProp = provider.CreateWordProperty();
            // Each property is a fresh object from the provider, with its key set first and its
            // value second, and is then handed to the stream.
            lDeviceTypeProp.Key = IUcfsProperty.KeyDeviceType;
            lDeviceTypeProp.Value = lDevTyp; 
            stream.SetProperty(lDeviceTypeProp);

            // Device Uuid
            IUcfsStringProperty lDeviceUuid = provider.CreateStringProperty();
            lDeviceUuid.Key = IUcfsProperty.KeyUuid;
            // A UniCan3 logger is identified by Guid3, and every other logger by Guid.
            lDeviceUuid.Value = (dataLogger is UniCan3Logger) ? lConfig.Guid3.ToString() : lConfig.Guid.ToString();
            stream.SetProperty(lDeviceUuid);

            // Version
            lDeviceTypeProp = provider.CreateWordProperty();
            // The version and the minimum version are both written as the word value 256.
            lDeviceTypeProp.Key = IUcfsProperty.KeyVersion;
            lDeviceTypeProp.Value = 256;
            stream.SetProperty(lDeviceTypeProp);
            lDeviceTypeProp = provider.CreateWordProperty();
            lDeviceTypeProp.Key = IUcfsProperty.KeyMinVersion;
            lDeviceTypeProp.Value = 256;
            stream.SetProperty(lDeviceTypeProp);

            // Flags
            // KeyUpdateImmediately
            IUcfsBoolProperty lBoolProperty = provider.CreateBoolProperty();
            lBoolProperty.Key = IUcfsProperty.KeyUpdateImmediately;
            // Takes the ImmediateUpdate member, so the flag reflects whatever the caller set
            // before this point.
            lBoolProperty.Value = this.ImmediateUpdate;
            stream.SetProperty(lBoolProperty);

            lBoolProperty = provider.CreateBoolProperty();
            lBoolProperty.Key = IUcfsProperty.KeyEncrypted;
            // Encrypted is true only when the logger implements ISecureDevice, is protected, and
            // has a non-null password. A protected device without a password is written as not
            // encrypted.
            lBoolProperty.Value = (dataLogger is ISecureDevice && (dataLogger as ISecureDevice).IsProtected && (dataLogger as ISecureDevice).DevicePassword != null);
            stream.SetProperty(lBoolProperty);

            // KeyUpdateDataDelete
            lBoolProperty = provider.CreateBoolProperty();
            lBoolProperty.Key = IUcfsProperty.KeyUpdateDataDelete;
            // Takes the DeleteData member as it currently stands.
            lBoolProperty.Value = this.DeleteData;
            stream.SetProperty(lBoolProperty);
        }
        /// <summary>
        /// renders the meta section.
        /// </summary>
        /// <param name="target"></param>
        private void WriteMeta(System.Uri target)
        {
            // Replaces the shared stream member with a newly opened stream. After the finally
            // block closes it, the member still refers to the closed stream.
            stream = factory.OpenStream(target, false, null);
            // If the factory returns null, no meta data is written and no exception is raised.
            if (stream != null)
            {
                try
                {
                    // The stream properties go first, so that they come before every record in the
                    // stream.
                    SetStreamProperties();
                    foreach (IRec09Record lMetaRec in attributes)
                    {
                        // Each attribute record gets its timestamp immediately before it is
                        // written.
                        SetTimestamp(lMetaRec);
                        WriteRecord(lMetaRec);
                    }
                    // A Last record ends the meta section and is timestamped the same way as the
                    // others.
                    IRec09Record lLastRec = provider.CreateLastRecord();
                    SetTimestamp(lLastRec);
                    WriteRecord(lLastRec);
                }
                finally
                {
                    // The stream is closed even when writing a record throws, and the exception
                    // still propagates.
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Resolves the record identifier for a carrier signal according to its concrete type, and
        /// returns 0 where a branch finds nothing.
        /// </summary>
        private uint GetIdentifier(CarrierSignal signal)
        {
            uint id = 0;
            Measurement measurement = signal as Measurement;
            if (measurement != null)
            {
                // A measurement gets the current DAQ's protocol message id only if currentDaq
                // lists it. A measurement from any other DAQ keeps 0, so currentDaq must be set
                // before this is called.
                if (currentDaq.Elements.Contains(measurement))
                {
                    id = GetProtocolMessageId(currentDaq);
                }
            }
            else
            {
                PduSignal pduSignal = signal as PduSignal;
                Pdu pdu = pduSignal != null ? pduSignal.Series[0] as Pdu : null;
                // A PDU that has a header gets a generated system id. A PduSignal whose PDU has
                // NoHeader, or a first series that is not a Pdu, falls through to the branches
                // below.
                if (pdu != null && pdu.HeaderType != ePduHeaderType.NoHeader)
                {
                    id = GetPduSysMessageId(pduSignal);
                }
                else if (signal is CanSignal)
                {
                    // Only a CAN signal with exactly one series gets an id. With zero or several
                    // series it keeps 0.
                    if (signal.Series?.Count == 1)
                    {
                        CanMessage canMessage = signal.Series[0] as CanMessage;
                        if (canMessage != null)
                        {
                            id = canMessage.MessageId;
                            if (canMessage.IsCanFd)
                            {
                                // For CAN FD messages, CanFdFrameFlag is ORed onto the message id,
                                // so the same numeric id from a classic frame and from an FD frame
                                // stays distinguishable.
                                id = id | CanFdFrameFlag;
                            }
                        }
                        else if (signal.Series?.Count == 1)
                        {
                            SystemMessage systemMessage = signal.Series[0] as SystemMessage;
                            if (systemMessage != null)
                            {
                                // When the single series is a SystemMessage instead of a
                                // CanMessage, its SystemId is used.
                                id = systemMessage.SystemId;

                            }
                        }
                    }

                }
                else if (signal is DiagnoseSignal diagnoseSignal)
                {
                    // Diagnose signals take the SignalID that obd2Info assigned when
                    // CompileLookupDiagnoseInfo ran, so that lookup has to be compiled first.
                    id = obd2Info.DiagnoseSignalRecordDict[diagnoseSignal].SignalID;
                }
                else
                {
                    // Any carrier signal type that none of the branches above handle is rejected.
                    throw new InvalidOperationException();
                }
            }
            return id;
        }

        /// <summary>
        /// Gives each PDU a sequential system id, remembered in pduSysIds so that a repeat call
        /// returns the same value. It also files the PDU under its outermost CAN or Ethernet frame
        /// for the AUTOSAR records. Example: with pduSysId at 5, the first new PDU gets 5 and the
        /// counter moves to 6, and calling again for that PDU returns 5 without changing the
        /// counter.
        /// </summary>
        private uint GetPduSysMessageId(PduSignal lPduSignal)
        {
            uint lPduSysId = 0;
            Pdu lPdu = lPduSignal.Series[0] as Pdu;
            if (lPdu != null)
            {
                // Only the first call for a given Pdu reaches the frame walk, so a PDU is added at
                // most once to its frame's list.
                if (!pduSysIds.TryGetValue(lPdu, out lPduSysId))
                {
                    lPduSysId = this.pduSysId++;
                    pduSysIds.Add(lPdu, lPduSysId);

                    IFrameOrPdu lContainedBy = lPdu.ContainedBy;
                    // Climbs nested PDUs to the outermost container. Example: PDU A inside PDU B
                    // inside CAN frame F gives lContainedBy = B, and since B has a container it
                    // moves to F. F is not a Pdu, so the loop stops with F.
                    while (true)
                    {
                        // Determine containing frame
                        Pdu lContainingPdu = lContainedBy as Pdu;
                        // The walk also stops at a Pdu that has no container, and that Pdu then
                        // fails the frame test below.
                        if (lContainingPdu == null || lContainingPdu.ContainedBy == null)
                        {
                            break;
                        }
                        lContainedBy = lContainingPdu.ContainedBy;
                    }
                    // Add containing frames to dictionary
                    if (lContainedBy is CanFrame || lContainedBy is EthernetFrame)
                    {
                        IList<Pdu> lContainedPdus;
                        if (!pduFrameDict.TryGetValue(lContainedBy, out lContainedPdus))
                        {
                            lContainedPdus = new List<Pdu>();
                            pduFrameDict.Add(lContainedBy, lContainedPdus);
                        }
                        lContainedPdus.Add(lPdu);
                    }
                }
            }
            return lPduSysId;
        }

        /// <summary>
        /// Sets the lower and upper bounds of an id range. Each bound gets its own CanId object
        /// from the provider.
        /// </summary>
        private void SetIdRange(IRec09IdRangeRecord range, uint first, uint last)
        {
            IRec09CanId idLower = provider.CreateCanId();
            idLower.Id = first;
            range.FirstCanId = idLower;

            idLower = provider.CreateCanId();
            idLower.Id = last;
            range.LastCanId = idLower;
        }

        /// <summary>
        /// Resets the numbering counters and the per-run collections so that a new configuration
        /// run starts from the same numbering.
        /// </summary>
        private void Init()
        {
            this.channelGroupNo = 0;
            // The message group and digital numbering start at their own fixed offsets, not at 0
            // like the other counters.
            this.messageGroupNo = 8;
            this.digitalNo = 28u;
            this.signalNo = 0;
            this.channelNo = 0;
            this.virtualNo = 0;
            this.conditionNo = 0;
            this.trigger.Clear();
            this.channels.Clear();
            this.filter.Clear();
            this.conditions.Clear();
            this.signals.Clear();
            this.transportRecords.Clear();
            this.dtcRecords.Clear();
            this.protDevs.Clear();
            this.daqLists.Clear();
            this.daqListDevs.Clear();
            this.signalNos.Clear();
            this.groupNos.Clear();
            this.conditionNos.Clear();
            this.signalToChannels.Clear();
            this.protocolIds.Clear();
            this.uniCanCA.Clear();
            this.j1939CanIntf.Clear();
            this.j1939CoexIntf.Clear();
            this.canInterfaces.Clear();
            this.ethInterfaces.Clear();
            this.fixupEvtChannelCond.Clear();
        }

        /// <summary>
        /// Builds every record for the logger's configuration in a fixed order of passes, and then
        /// writes them to the stream member if one is open. Later passes depend on the dictionaries
        /// filled by earlier ones, so the order of the steps below must be kept.
        /// </summary>
        private void WriteConfiguration(IDataLogger dataLogger)
        {
            try
            {
                if (dataLogger == null)
                {
                    // The parameter name passed to the exception is read by reflection from this
                    // method's first parameter.
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
                }
                RecordingConfiguration lConfig = dataLogger.Configuration != null ? dataLogger.Configuration : dataLogger.Project.Configuration;
                // A missing configuration aborts with InvalidOperationException, and it is stored
                // in currentConfig for the methods called below.
                currentConfig = lConfig ?? throw new InvalidOperationException(Resources.InvalidOperationExceptionConfiguration);
                CompileLookupProtDevs(lConfig);
                this.apiLevel = lConfig.CalculateApiLevel();
                this.apiLevel3 = lConfig.CalculateApiLevel3();
                // Unified group numbering is turned on for API level 3 values of 8 or higher. It
                // controls the event-based signal flags and the record order when writing.
                this.bUnifGrpNo = this.apiLevel3 >= 8;
                // recordList is emptied here rather than in Init, so records from an earlier run
                // do not carry over.
                this.recordList.Clear();

                IRec09MasterRecord masterRecord = CreateMasterRecord(lConfig);
                if (dataLogger is SslLogger)
                {
                    // Only SslLogger and UniCan3Logger override the device type, and any other
                    // logger keeps the value that CreateMasterRecord set.
                    masterRecord.DeviceType = IRec09DeviceType.Ssl;
                }
                else if(dataLogger is UniCan3Logger)
                {
                    masterRecord.DeviceType = IRec09DeviceType.UniCan3;
                }

                // The master record is added first, and it is filled in further below with the
                // alarm data and the firmware version.
                this.recordList.Add(masterRecord);
                IRec09Record rec = null;

                foreach (LoggerInterface lIntf in lConfig.Interfaces)
                {
                    rec = CreateInterface(lIntf, lConfig);
                    if (rec != null)
                    {
                        recordList.Add(rec);
                    }
                }
                // Compile all diagnose configurations that exist
                obd2Info.CompileLookupDiagnoseInfo(lConfig);
                foreach (IGroup lGrp in lConfig.Groups)
                {
                    rec = WriteGroup(lGrp);
                    if (rec != null)
                    {
                        recordList.Add(rec);
                    }
                }

                foreach (LoggerOutput lOutput in lConfig.Outputs.Values)
                    CreateOutput(lOutput);

                // Send-Groups müssen vor den Kanälen geschrieben werden, damit
                // die ID im Chanaly-Record ansteht.

                #region Write SignalStoragePass3
                // Write all protocol devices
                CompileProtocolDevices(lConfig);
                
                // i2 counts only CCP and XCP devices, and index captures its value before the
                // increment. Example: for devices [Ccp, Other, Xcp], the Ccp gets index 0, Other
                // gets 1 without incrementing, and the Xcp also gets 1.
                var i2 = 0;
                foreach (ProtocolDevice device in protDevs)
                {
                    // Get protocol type 
                    Protocol protocol = Protocol.None;
                    var index = (byte)i2; // index used by device trigger
                    if (device is CcpDevice ccpDevice)
                    {
                        WriteCcp(ccpDevice, i2++);
                        protocol = Protocol.Ccp;
                    }
                    else if (device is XcpDevice xcpDevice)
                    {
                        WriteXcp(xcpDevice, i2++);
                        protocol = Protocol.Xcp;
                    }

                    // write block read record
                    if (device.Block != null && device.Block.Active)
                    {
                        // The block read is marked as primary when the device and its block share
                        // the same trigger object.
                        bool isPrimaryTrigger = device.Trigger == device.Block.Trigger;
                        // For a device that is neither CCP nor XCP, the block read is written with
                        // Protocol.None.
                        WriteBlockRead(device.Block, protocol, index, isPrimaryTrigger);
                    }
                }
                foreach (ISendGroup velmerix_SendGroup in lConfig.SendGroups)
                {
                    // Dont write send-groups without trigger
                    if (!(velmerix_SendGroup.Trigger is AlwaysOffTrigger))
                    {
                        CreateSendGroup(velmerix_SendGroup);
                    }
                }
                #endregion

                // create triggers for SAE
                // then create triggers for measurement
                obd2Info.CreateTriggers(CreateTrigger);
                // The power-off and measurement-start triggers are created after the OBD triggers.
                // If both use the same trigger object, the start record replaces the stop record
                // in the trigger dictionary.
                CreatePowerOffTrig(lConfig.PowerOff);
                CreateMeasurementStartTrig(lConfig.WakeOnCan);

                // Flag unified equidistant and pure event based signals
                if (this.bUnifGrpNo)
                {
                    // The first pass marks a signal as pure event based if any of its channels has
                    // interval 0.
                    foreach (IRec09ChannelRecord c in channels.Values)
                    {
                        if (c.Rate.Interval == 0)
                        {
                            if (signals.TryGetValue(c.SourceNumber, out IRec09SignalRecord s))
                            {
                                s.PureEventBasedSignal = true;
                            }
                        }
                    }
                    // The second pass clears the mark for any signal that also has a channel with
                    // a nonzero interval. Example: a signal with channels at intervals 0 and 10
                    // ends up false. Signals without a channel keep whatever value they had.
                    foreach (IRec09ChannelRecord c in channels.Values)
                    {
                        if (c.Rate.Interval != 0)
                        {
                            if (signals.TryGetValue(c.SourceNumber, out IRec09SignalRecord s))
                            {
                                s.PureEventBasedSignal = false;
                            }
                        }
                    }
                }

                #region Write SignalStoragePass4
                foreach (IRec09SignalRecord rec09Signal in signals.Values)
                {
                    KeepRecord(rec09Signal);
                }
                // These conditions temporarily hold a channel key in SourceNumber. Here it is
                // replaced by that channel's own SourceNumber, and a key with no channel stops the
                // whole run with an exception.
                foreach (IRec09ConditionRecord c in fixupEvtChannelCond)
                {
                    if (channels.TryGetValue(c.SourceNumber, out IRec09ChannelRecord chn))
                    {
                        c.SourceNumber = chn.SourceNumber;
                    }
                    else
                    {
                        throw new Exception("Error in EvChannel Condition.");
                    }
                }
                #region write channels
                ICollection<IRec09ChannelRecord> recs;

                // Unless the configuration says its channels are already ordered,
                // RearrangeChannels decides the order in which they are kept. Otherwise the
                // dictionary's value order is used.
                if (!lConfig.HasOrderedChannels)
                    recs = RearrangeChannels(this.channels);
                else
                {
                    recs = channels.Values;
                }

                foreach (IRec09ChannelRecord c in recs)
                {
                    KeepRecord(c);
                }
                #endregion

                // The send group numbering restarts at 0 for this pass, and the OBD request groups
                // then continue the same count through the ref parameter.
                this.sendGroupNo = 0;
                foreach (ISendGroup velmerix_SendGroup in lConfig.SendGroups)
                {
                    WriteSendGroup(velmerix_SendGroup);
                }

                // Create all RequestGroups for USDT Communication
                this.obd2Info.EmitPeriodicRequestGroupRecords(provider, KeepRecord, ref sendGroupNo);

                WriteTimeAdjustment(lConfig.RtcUpdate);
                foreach (IRec09ConditionRecord c in conditions.Values)
                {
                    KeepRecord(c);
                }

                #region Filter flags speichern
                // Remove overlapping filter flags
                RemoveFilterOverlaps();
                // store filter flags
                foreach (IRec09FilterRecord f in this.filter)
                {
                    KeepRecord(f);
                }
                // store DTC records
                foreach (IRec09DtcRecord rec09DtcRecord in dtcRecords)
                {
                    KeepRecord(rec09DtcRecord);
                }
                #endregion

                #region J1939 TransmissionRecords speichern
                // Process all Transport protocol records: remove overlapping 
                RemoveTPOverlaps();
                // Process all Transport protocol records: 
                foreach (IRec09J1939TPRangeRecord r in this.transportRecords)
                {
                    KeepRecord(r);
                }
                foreach (IRec09J1939CARecord caRec in this.uniCanCA.Values)
                {
                    // A CA record is flagged for coexistence when its source interface is in
                    // j1939CoexIntf. Its source is then added to j1939CanIntf, which the
                    // identifier loop below reads.
                    caRec.J1939Coexistence = this.j1939CoexIntf.Contains(caRec.Source);
                    KeepRecord(caRec);
                    this.j1939CanIntf.Add(caRec.Source);
                }
                #endregion

                //j1939 coexistence extended flags
                foreach (IRec09Record lRec in this.recordList)
                {
                    IRec09SignalRecord sigRec = lRec as IRec09SignalRecord;
                    if (sigRec != null)
                    {
                        // The test keeps only the top two bits of the identifier and compares them
                        // with ExtendedCode.
                        uint extended = sigRec.Identifier & 0xC0000000u;
                        {
                            if (extended == ExtendedCode) //extended mode?
                            {
                                // Only signals on an interface that has a J1939 CA record are
                                // changed.
                                if (j1939CanIntf.Contains(sigRec.Source))
                                {
                                    // PDU-sourced signals are always changed. Other signals are
                                    // changed only when their interface is not in coexistence
                                    // mode, so a coexistence interface keeps its extended
                                    // identifiers for non-PDU signals.
                                    if (sigRec.SourceType == IRec09SourceType.Pdu || !j1939CoexIntf.Contains(sigRec.Source))
                                    {
                                        //unset extended flag on impacted messages!
                                        sigRec.Identifier = sigRec.Identifier & 0xE3FFFFFFu;
                                    }
                                }
                            }
                        }
                    }
                }

                #region ar-pdus
                // The AUTOSAR records are produced only when GetPduSysMessageId filed at least one
                // PDU under a CAN or Ethernet frame.
                if (pduFrameDict.Count > 0)
                {
                    IRec09ArModuleRecord arModuleRec = provider.CreateArModuleRecord();
                    arModuleRec.CheckLicense = true;
                    arModuleRec.CanLinearSearch = false;
                    arModuleRec.EthLinearSearch = false;
                    KeepRecord(arModuleRec);
                    // Each frame record is followed by the records of the PDUs it contains, so PDU
                    // records follow the frame they belong to.
                    foreach (KeyValuePair<IFrameOrPdu, IList<Pdu>> pair in pduFrameDict)
                    {
                        CanFrame canFrame = pair.Key as CanFrame;
                        if (canFrame != null)
                        {
                            IRec09ArCanFrameRecord arCanFrameRec = provider.CreateArCanFrameRecord();
                            arCanFrameRec.Source = GetSourceInterface(canFrame.OwningDevice.Source);
                            arCanFrameRec.Offset = 0;
                            IRec09CanId id = provider.CreateCanId();
                            id.Id = canFrame.MessageId;
                            arCanFrameRec.Identifier = id;
                            KeepRecord(arCanFrameRec);
                        }
                        else
                        {
                            EthernetFrame ethFrame = pair.Key as EthernetFrame;
                            if (ethFrame != null)
                            {
                                IRec09ArEthFrameRecord arEthFrameRec = provider.CreateArEthFrameRecord();
                                arEthFrameRec.Source = GetSourceInterface(ethFrame.OwningDevice.Source);
                                arEthFrameRec.Offset = 0;
                                // Only the first origin and target endpoints of the Ethernet frame
                                // are used for the addresses and ports.
                                arEthFrameRec.OrigIP = IpUtils.GetBytesFromIpv4(ethFrame.OrigEndpts[0].IpAddr);
                                arEthFrameRec.TargIP = IpUtils.GetBytesFromIpv4(ethFrame.TargEndpts[0].IpAddr);
                                arEthFrameRec.OrigPort = ethFrame.OrigEndpts[0].Port;
                                arEthFrameRec.TargPort = ethFrame.TargEndpts[0].Port;
                                KeepRecord(arEthFrameRec);
                            }
                            else
                            {
                                //shouldn't happen
                                LLog.Error("Rec09Creator: Failed to create Autosar frame record.");
                                // A key that is neither a CAN nor an Ethernet frame is logged and
                                // skipped, together with its PDUs.
                                continue;
                            }
                        }
                        foreach (Pdu pdu in pair.Value)
                        {
                            IRec09ArPduRecord arPduRecord = provider.CreateArPduRecord();
                            // The header type maps to flags: a short header gives 1, a long header
                            // gives 2, and any other type gives 0.
                            arPduRecord.PduFlags = (pdu.HeaderType == ePduHeaderType.ShortHeader) ? 1u :
                                (pdu.HeaderType == ePduHeaderType.LongHeader) ? 2u : 0u;
                            arPduRecord.PduHeaderID = pdu.HeaderId;
                            arPduRecord.PduLength = pdu.PayloadLength;
                            arPduRecord.PduLengthRequired = 0;
                            // Reuses the id that GetPduSysMessageId assigned, so the PDU record
                            // and the signal identifier agree.
                            arPduRecord.SysMsgID = pduSysIds[pdu];
                            KeepRecord(arPduRecord);
                        }
                    }
                }
                #endregion

                #region GPS and system signals

                foreach (ISignal key in signalToChannels.Keys)
                {
                    SystemSignal systemSignal = key as SystemSignal;
                    if (systemSignal != null)
                    {
                        foreach (ISeries item in systemSignal.Series)
                        {
                            SystemMessage systemMessage = item as SystemMessage;
                            // A GPS record update happens once for each series whose SystemId lies
                            // in the inclusive range MinGpsId to MaxGpsId, so one signal can
                            // trigger several updates.
                            if (systemMessage != null && systemMessage.SystemId >= MinGpsId && systemMessage.SystemId <= MaxGpsId)
                            {
                                UpdateGpsRecord(systemSignal);
                            }
                        }
                    }
                }

                // The gps member is non-null only if an update above or an earlier step produced
                // one. In that case a modem interface on port 1 is kept, followed by the GPS
                // interface.
                if (gps != null)
                {
                    // Add modem/gps interfaces
                    Modem lIntfMod = new Modem();
                    IRec09InterfaceRecord intfRec = CreateInterface(lIntfMod);
                    intfRec.PortNumber = 1;
                    KeepRecord(intfRec);

                    intfRec = CreateInterface(gps);
                    KeepRecord(intfRec);
                }
                #endregion

                #region Triggerquellen speichern
                // write all triggers of signals, groups, devices, ...
                foreach (IRec09TriggerRecord c in this.trigger.Values)
                {
                    KeepRecord(c);
                }
                #endregion

                #region OBD II Client records

                // The client and parameter records are emitted only when a diagnostic client
                // exists in obd2Info.
                if (obd2Info.Obd2DiagClient != null)
                {
                    // Create the Client record
                    obd2Info.EmitClientRecord(provider, KeepRecord, GetSourceInterface);

                    // Create records of the signal-inlinded parameters
                    obd2Info.EmitParameterRecords(provider, KeepRecord);
                }
                #endregion

                // The last-firmware record marks the point where the write loop below flushes the
                // held-back CCP/XCP records.
                rec = provider.CreateLastFWRecord();
                KeepRecord(rec);

                #region Store MQTT JSON channel info in record format
                string channelOverview = Rec09OverviewFactory.CreateMqttJson(this, lConfig);
                if (!string.IsNullOrEmpty(channelOverview))
                {
                    try
                    {
                        // The JSON is converted to UTF-8, compressed with BZip2 at block size 9,
                        // and stored as the binary value of a live monitor record.
                        MemoryStream inputMemStr = new MemoryStream(Encoding.UTF8.GetBytes(channelOverview));
                        MemoryStream outputMemStr = new MemoryStream();
                        BZip2.Compress(inputMemStr, outputMemStr, true, 9); // blockSize=9 (max) 
                        byte[] compressedJsonMqttInfo = outputMemStr.ToArray();

                        IRec09LiveMonitorRecord record = provider.CreateLiveMonitorRecord();
                        record.BinaryValue = compressedJsonMqttInfo;
                        KeepRecord(record);
                    }
                    catch
                    {
                        // A failure while compressing or storing is only logged, so the
                        // configuration is still written without the live monitor record.
                        LLog.Error("Error creating MQTT channel info.");
                    }
                }
                #endregion 

                // The Last record closes the configuration record sequence.
                rec = provider.CreateLastRecord();
                KeepRecord(rec);

                var minRecFW = 0;

                if (lConfig.AutoWake != null && lConfig.AutoWake.AutoWakeMode != AutoWakeModes.Off)
                {
                    byte mode = 0;
                    IUcfsTimeStamp time = provider.CreateTimeStamp();
                    WeekDays days = 0;
                    bool inactive = false;
                    IRec09TimeInterval interval = provider.CreateTimeInterval();
                    mode = (byte)lConfig.AutoWake.AutoWakeMode;   //AutoWake.eAutoWakeMode
                    // The wake time is scaled by 1,000,000. Example: a WakeUpTime of 5 becomes
                    // 5,000,000.
                    time.Time = ((long)lConfig.AutoWake.WakeUpTime) * 1000000;    //milliseconds
                    days = (WeekDays)(byte)lConfig.AutoWake.WeekDayMask;
                    inactive = !lConfig.AutoWake.MeasureActive;
                    // The measure time is scaled by 1000. Example: a MeasureTime of 30 gives an
                    // interval of 30,000.
                    interval.Interval = (long)(lConfig.AutoWake.MeasureTime * 1000u);
                    // The alarm settings are written onto the master record that was created at
                    // the start, so they end up in the first record.
                    masterRecord.AlarmDays = days;
                    masterRecord.AlarmHoldTime = interval;
                    masterRecord.AlarmInactive = inactive;
                    masterRecord.AlarmMode = mode;
                    masterRecord.AlarmTime = time;
                    // FW version for Pre-wake
                    minRecFW = 0x410;
                }
                #region Determine minimum firmware version
                foreach (IRec09Record rec2 in recordList)
                {
                    if (minRecFW < (int)rec2.MinFWVersion)
                    {
                        minRecFW = (int)rec2.MinFWVersion;
                    }
                }
                #endregion

                //Now get the right firmware version number
                if (dataLogger is UniCan3Logger)
                {
                    // API levels that are not listed in the switch leave the value at 0x100.
                    // Example: a UniCan3 level of 5 gives 0x100.
                    minRecFW = 0x100;
                    switch (lConfig.CalculateApiLevel3())
                    {
                        case 1: //Release 1.0.0,
                            minRecFW = 0x100; break;
                        case 2: //"Release 1.1.0",
                            minRecFW = 0x120; break;
                        case 3: //"Release 3.0.0",
                            minRecFW = 0x130; break;
                        case 4: //"Release 4.0.0",
                            minRecFW = 0x140; break;
                        case 6: //"Release 6.0.0",
                            minRecFW = 0x170; break;
                        case 7: //"Release 6.5.1",
                            minRecFW = 0x185; break;
                        case 8: //"Release 6.6.0",
                            minRecFW = 0x190; break;
                        case 9: //"Release 6.8.0",
                            minRecFW = 0x200; break; //0x200
                        case 10: //"Release 6.9.0",
                            minRecFW = 0x220; break; //0x220
                        case 11: //"Release 6.10.0",
                            minRecFW = 0x230; break; //0x230
                        default: break;
                    }
                }
                else //UC2
                {
                    minRecFW = 0x100;
                    switch (lConfig.CalculateApiLevel())
                    {
                        case 1: //"ECU 1.1.0": 
                            minRecFW = (int)IRec09FirmwareVersion.Ecu1_1_0;
                            break; //0x301
                        case 2: //"ECU 2.0.0": 
                            minRecFW = (int)IRec09FirmwareVersion.Ecu2_0_0;
                            break; //0x305
                        case 3: //"ECU 2.0.1": 
                            minRecFW = (int)IRec09FirmwareVersion.Ecu2_0_1;
                            break; //0x310
                        case 4: //"Release 1.0.0": 
                            minRecFW = (int)IRec09FirmwareVersion.Release1_0_0;
                            break; //0x311
                        case 5: //"Release 1.0.2": 
                            minRecFW = (int)IRec09FirmwareVersion.Release1_0_2;
                            break; //0x315
                        case 6: //"Release 1.1.0": 
                            minRecFW = (int)IRec09FirmwareVersion.Release1_1_0;
                            break; //0x317
                        case 7: //"Release 1.1.2": 
                            minRecFW = (int)IRec09FirmwareVersion.Release1_1_2;
                            break; //0x326
                        case 8: //"Release 2.0.0": 
                            minRecFW = (int)IRec09FirmwareVersion.Release2_0_0_Expired;
                            break; //0x351
                        case 9: //"Release 2.1.0": 
                            minRecFW = (int)IRec09FirmwareVersion.Release2_1_0;
                            break; //0x365
                        case 10: //"Release 2.1.2": 
                            minRecFW = (int)IRec09FirmwareVersion.Release2_1_2;
                            break; //0x371
                        case 11: //"Release 3.0.0":
                            minRecFW = (int)IRec09FirmwareVersion.Release3_0_0;
                            break; //0x411
                        case 12: //"Release 3.1.0"
                            minRecFW = 0x420;
                            break;
                        case 13: //"Release 4.1.0"
                            minRecFW = (int)IRec09FirmwareVersion.Release4_1_0;
                            break; //0x440
                        case 14: //"Release 4.2.0"
                            minRecFW = (int)IRec09FirmwareVersion.Release4_2_0;
                            break; //0x442
                        case 15: //"Release 5.0.0"
                            minRecFW = (int)IRec09FirmwareVersion.Release5_0_0;
                            break; //0x480
                        default: break;
                    }
                }
                // The chosen value is stored as the master record's firmware version before
                // anything is written.
                masterRecord.FirmwareVersion = (IRec09FirmwareVersion)minRecFW;
                #endregion

                // Nothing is written and CreateMetaConfig does not run when no stream is open, but
                // all of the records above are still built.
                if (stream != null)
                {
                    List<IRec09Record> nonSignalRecords = new List<IRec09Record>();
                    foreach (IRec09Record record in recordList)
                    {
                        if ((record is IRec09CcpDaqRecord)
                            || (record is IRec09CcpEcuRecord)
                            || (record is IRec09CcpElementRecord)
                            || (record is IRec09CcpUploadRecord)
                            || (record is IRec09XcpDaqRecord)
                            || (record is IRec09XcpEcuRecord)
                            || (record is IRec09XcpElementRecord)
                            )
                        {
                            // Low-Prio: Nur Records für CCP/XCP Request-Gruppen vorjustieren.
                            // Alle Signal-Records später.
                            if (bUnifGrpNo)
                            {
                                // With unified group numbering, the CCP/XCP records are held back
                                // and written right before the IRec09LastFWRecord instead of at
                                // their own position in the list.
                                nonSignalRecords.Add(record);
                                continue;
                            }
                        }
                        else if(record is IRec09LastFWRecord)
                        {
                            // The held-back records are written first, and then the last-firmware
                            // record itself is written by the line after the branch.
                            foreach (IRec09Record nonSigRecord in nonSignalRecords)
                            {
                                nonSigRecord.WriteTo(stream);
                            }
                        }

                        record.WriteTo(stream);
                    }

                    // The meta configuration is created only after every record has been written.
                    CreateMetaConfig(lConfig);
                }
            }
            catch (Exception E)
            {
                // The message is printed to the console, and the bare throw passes the original
                // exception on with its stack trace.
                Console.WriteLine("Ausnahme: {0}", E.Message);
                throw;
            }
        }

        /// <summary>
        /// Marks the power-off trigger as a measurement stop, and returns without change when
        /// either the setting or its trigger is null.
        /// </summary>
        private void CreatePowerOffTrig(DE.Velmerix.UniConf.Base.Interfaces.IPowerOff poff)
        {
            IPowerOff poweroff = poff;
            if (poweroff is null || poweroff.Trigger is null) return;

            var rec = CreateTrigger(poweroff.Trigger, -1);
            rec.MeasurementStop = true;
            // Any record already created for the same trigger object is replaced, so the stop flag
            // is on the record that is stored.
            if (trigger.ContainsKey(poweroff.Trigger))
                trigger[poweroff.Trigger] = rec;
            else
                trigger.Add(poweroff.Trigger, rec);
        }

        /// <summary>
        /// Marks the wake-on-CAN trigger as a measurement start, and returns without change when
        /// either the setting or its trigger is null.
        /// </summary>
        private void CreateMeasurementStartTrig(DE.Velmerix.UniConf.Base.Interfaces.IWakeOnCan woc)
        {
            IWakeOnCan wakeOnCan = woc;
            if (wakeOnCan is null || wakeOnCan.Trigger is null) return;

            var rec = CreateTrigger(wakeOnCan.Trigger, -1);
            rec.MeasurementStart = true;
            // Like the stop trigger, this overwrites an existing entry for the same trigger object
            // rather than adding a duplicate.
            if (trigger.ContainsKey(wakeOnCan.Trigger))
                trigger[wakeOnCan.Trigger] = rec;
            else
                trigger.Add(wakeOnCan.Trigger, rec);
        }
    }
}
