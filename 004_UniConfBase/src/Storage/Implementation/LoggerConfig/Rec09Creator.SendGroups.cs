using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using DE.Velmerix.Library;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Helpers;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.SendGroups;
using DE.Velmerix.UniConf.Base.Model.Trigger;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;
#if PLATFORM_ARM && !METAS
using System.Runtime.Versioning;
#endif

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// Creates a configuration in the Rec09 format for data logger.
    /// </summary>
    public partial class Rec09Creator : IMeasureCreator, IConfigCreator, IDisposable
    {
        #region methods

        /// <summary>
        /// Writes the time adjustment.
        /// </summary>
        /// <param name="rtcUpdate">The source.</param>
        private void WriteTimeAdjustment(IRtcUpdate rtcUpdate)
        {
            if (rtcUpdate != null)
            {
                IRec09TimeAdjustmentRecord record = this.provider.CreateTimeAdjustmentRecord();
                record.TriggerNumber = rtcUpdate.Trigger != null ? CreateTrigger(rtcUpdate.Trigger, -1).Number : ProtocolNoTriggerSetting;
                record.TimeEmitter = (IRec09TATimeEmitter)rtcUpdate.TimeSourceType;
                record.SetMaxDrift((int)rtcUpdate.RtcMaxDrift, (int)rtcUpdate.SystemMaxDrift);

                switch (rtcUpdate.TimeSourceType)
                {
                    case (uint)IRec09TATimeEmitter.Ntp:
                        record.NtpName = rtcUpdate.NtpName;
                        break;
                    case 3: 
#pragma warning disable
                        record.TimeFormat = (IRec09TATimeFormat)rtcUpdate.TimeFormat;
#pragma warning restore
                        record.TimeUnit = (IRec09TATimeUnit)rtcUpdate.TimeUnit;
                        if (rtcUpdate.MsgInterface != null)
                        {
                            if (rtcUpdate.MsgInterface.HWInterface is Can)
                            {
                                record.MsgSource = (int)rtcUpdate.MsgInterface.InterfaceNumber;
                            }
                            else
                            {
                                record.MsgSource = 0;
                            }
                        }

                        record.Flags = rtcUpdate.Flags;

                        IRec09CanId canId = this.provider.CreateCanId();
                        canId.Id = rtcUpdate.MsgIdentifier;
                        record.MsgIdentifier = canId;

                        IRec09BitFieldSignalType bitFieldSignalType = this.provider.CreateBitFieldSignalType();

                        int signalSize = 0;
                        switch (rtcUpdate.TimeUnit)
                        {
                            case 1: // milliseconds
                                signalSize = 64;
                                break;
                            case 2: // seconds
                                signalSize = 48;
                                break;
                            default: // 32-Bit signed integer nanoseconds
                                signalSize = 32;
                                break;
                        }
#pragma warning disable
                        bitFieldSignalType.BigEndian = rtcUpdate.IsMotorola;
                        bitFieldSignalType.Offset = (int)rtcUpdate.StartOffset;
                        bitFieldSignalType.Signed = false;
                        bitFieldSignalType.Size = signalSize;

                        record.SignalFormat = bitFieldSignalType;
#pragma warning restore
                        break;
                }

                KeepRecord(record);
            }
        }

        /// <summary>
        /// Writes a CCP (or other ECU-protocol) block read.
        /// </summary>
        /// <param name="block">The block to be written to the rec09 file.</param>
        /// <param name="protocol">The ECU protocol used for this measurement.</param>
        /// <param name="ecu">The ECU assignment for protocol needs.</param>
        /// <param name="skipTrigger">If set to true <c>true</c>, no trigger flags will be created.</param>
        private void WriteBlockRead(BlockRead block, Protocol protocol, byte ecu, bool skipTrigger)
        {
            if (protocol != Protocol.Ccp)
            {
                return;
            }

            if (block.DataBlock == null || !block.Active)
            {
                return;
            }

            string name = block.DataBlock.ShortName;
            IRec09CcpUploadRecord ccpUpload = this.provider.CreateCcpUploadRecord();


            ccpUpload.Address = block.DataBlock.Address;
            ccpUpload.AddressExtension = block.DataBlock.AddressExtension;
            ccpUpload.CalculateChecksum = block.ChecksumCalculation;
            ccpUpload.EcuAssignment = (byte)ecu;
            ccpUpload.Identifier = (byte)this.upload++;
            ccpUpload.Interruptible = block.Interruptible;
            ccpUpload.Length = block.DataBlock.Size;
            ccpUpload.Name = name;
            ccpUpload.Resources = (byte)block.Protection;
            ccpUpload.SaveChecksum = block.ChecksumCalculation;
            ccpUpload.SaveTimeStamp = true;
            ccpUpload.Trigger = (byte)ProtocolNoTriggerSetting;
            ccpUpload.SeedKey = (byte)WriteLibrary(block.SeedKey, block.SeedKeyType);
            ccpUpload.UnlockResources = block.Protection != 0;
            ccpUpload.UnlockResources &= !(ccpUpload.SeedKey == ProtocolNoTriggerSetting);

            if (block.Trigger != null && !skipTrigger)
            {
                IRec09TriggerRecord trigger = CreateTrigger(block.Trigger, -1);
                if (trigger != null)
                {
                    ccpUpload.Trigger = (byte)trigger.Number;
                }
            }

            KeepRecord(ccpUpload);

            IRec09GroupRecord group = GetGroup(16);
            if (this.bUnifGrpNo)
            {
                group.GroupType = eGroupType.SingleShot;
            }
            group.CircularBuffer = true;
            group.Name = Resources.NameSingleShot;
            group.SetMaxSize(true, MaxSizeShotGroup);
            group.SetMinSize(false, MinSizeShotGroup);
            group.SetPretriggerSize(false, 0);
            group.PretriggerTime = 0;
            group.Transfer = true;
            group.TriggerNumber = ProtocolNoTriggerSetting;

            var param = new SingleShotParam
                {
                    Group = (byte)group.Number,
                    Id = this.singleShotCounter++,
                    Name = block.ShortName,
                    ShotType = 3
                };

            WriteSingleShot(param);
        }

        /// <summary>
        /// Gets the group with the given number.
        /// </summary>
        /// <param name="groupNo">The group no.</param>
        /// <returns>The rec09 group for the given group number.</returns>
        private IRec09GroupRecord GetGroup(uint groupNo)
        {
            if (this.groups == null)
            {
                this.groups = new Dictionary<uint, IRec09GroupRecord>();
            }

            if (!this.groups.ContainsKey(groupNo))
            {
                IRec09GroupRecord group = CreateGroup(groupNo);
                this.groups.Add(groupNo, group);
                KeepRecord(group);
            }

            return this.groups[groupNo];
        }

        /// <summary>
        /// Creates a ucfs group with the given group number.
        /// </summary>
        /// <param name="groupNo">The group number.</param>
        /// <returns>Returns the newly created group.</returns>
        private IRec09GroupRecord CreateGroup(uint groupNo)
        {
            IRec09GroupRecord group = this.provider.CreateGroupRecord();
            group.Number = (int)groupNo;
            return group;
        }

        /// <summary>
        /// Writes the protocol single shot for a given shot parameter.
        /// </summary>
        /// <param name="param">The shot parameter.</param>
        private void WriteSingleShot(SingleShotParam param)
        {
            IRec09SingleShotRecord record = this.provider.CreateSingleShotRecord();
            record.Assignment = param.Group;
            record.Identifier = param.Id;
            record.Length = 0;
            record.Name = param.Name;
            record.ShotType = param.ShotType;
            KeepRecord(record);
        }

        /// <summary>
        /// Writes the configured send group.
        /// </summary>
        /// <param name="group">The send group.</param>
        private void WriteSendGroup(ISendGroup group)
        {
            if (group.Trigger is AlwaysOffTrigger)
            {
                return;
            }

            this.groupToMessages = new Dictionary<int, Collection<IRec09CanSendMessageRecord>>();
            this.messageElements = new Dictionary<IRec09CanSendMessageRecord, List<IRec09CanSendElementRecord>>();

            Type groupType = group.GetType();

            if (typeof(SignalSendGroup) == groupType)
            {
                Collection<IRec09CanSendGroupRecord> sendGroups = CreateSendGroups(group as SignalSendGroup);
                WriteSendGroups(sendGroups);
            }
            else if (typeof(MessageSendGroup) == groupType)
            {
                Collection<IRec09CanSendGroupRecord> sendGroups = CreateMessageGroups(group as MessageSendGroup);
                WriteSendGroups(sendGroups);
            }
        }

        /// <summary>
        /// Writes the the given sendGroups.
        /// </summary>
        /// <param name="sendGroups">The send groups.</param>
        private void WriteSendGroups(Collection<IRec09CanSendGroupRecord> sendGroups)
        {
            foreach (IRec09CanSendGroupRecord sendGroup in sendGroups)
            {
                this.recordList.Add(sendGroup);

                if (this.groupToMessages.ContainsKey(sendGroup.Number))
                {
                    foreach (IRec09CanSendMessageRecord message in this.groupToMessages[sendGroup.Number])
                    {
                        this.recordList.Add(message);

                        if (this.messageElements.ContainsKey(message))
                        {
                            foreach (IRec09CanSendElementRecord element in this.messageElements[message])
                            {
                                this.recordList.Add(element);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Creates the send groups for a given send group.
        /// </summary>
        /// <param name="group">The send group.</param>
        /// <returns>A collection of send groups.</returns>
        private Collection<IRec09CanSendGroupRecord> CreateSendGroups(SignalSendGroup group)
        {
            Collection<IRec09CanSendGroupRecord> resultGroups = new Collection<IRec09CanSendGroupRecord>();
            Dictionary<int, IRec09CanSendGroupRecord> rateToGroup = new Dictionary<int, IRec09CanSendGroupRecord>();

            foreach (OutputEntries entry in group.OutEntries)
            {
                if (entry.Messages == null || entry.Messages.Count == 0)
                {
                    entry.CalculateMessages();
                }

                foreach (MessageSequence messageSequence in entry.Messages)
                {
                    IRec09CanSendGroupRecord resultGroup;

                    if (!rateToGroup.ContainsKey((int)messageSequence.Rate))
                    {
                        resultGroup = CreateSendGroup(group);
                        rateToGroup[(int)messageSequence.Rate] = resultGroup;
                        resultGroup.Rate = (long)messageSequence.Rate;
                        resultGroup.CycleDelay = (long)messageSequence.Rate;
                        resultGroup.GroupType = 1;
                        resultGroups.Add(resultGroup);
                    }
                    else
                    {
                        resultGroup = rateToGroup[(int)messageSequence.Rate];
                    }

                    WriteSendMessages(messageSequence, resultGroup.Number, entry);
                }
            }

            return resultGroups;
        }

        /// <summary>
        /// Writes the messages in a given sequence.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <param name="group">The group nummer.</param>
        /// <param name="entry">The entry. Is used for receiving the Output port.</param>
        private void WriteSendMessages(MessageSequence sequence, int group, OutputEntries entry)
        {
            foreach (CanSendMessage msg in sequence.Messages)
            {
                IRec09CanSendMessageRecord message = CreateSendMessage(msg);

                if (!this.groupToMessages.ContainsKey(group))
                {
                    this.groupToMessages[group] = new Collection<IRec09CanSendMessageRecord>();
                }

                this.groupToMessages[group].Add(message);
                message.GroupNumber = group;
                message.Destination = (int)entry.Output.InterfaceNumber;
                message.ListNumber = 1;
            }
        }

        /// <summary>
        /// Creates a send message on the basis of the given message.
        /// </summary>
        /// <param name="message">A send message.</param>
        /// <returns>In clr format compiled send messages.</returns>
        private IRec09CanSendMessageRecord CreateSendMessage(CanSendMessage message)
        {
            IRec09CanSendMessageRecord result = this.provider.CreateCanSendMessageRecord();
            result.CanId = (int)message.MessageId;
            result.Delay = message.SendDelay;
            result.MessageType = 0;

            if (message.RemoteFrame)
            {
                result.CanId |= RemoteFrameFlag;
            }

            if (message.IsCanFd)
            {
                result.CanId |= unchecked((int)0x20000000);

                if (message.BitrateSwitch)
                {
                    result.CanId |= RemoteFrameFlag;
                }
            }

            uint dataSize = (uint)(message.Dlc >= 0 ? (int)DLC.ToLen(message.Dlc, message.RemoteFrame, message.IsCanFd) : 64);
            byte[] data = new byte[dataSize];

            uint offset = 0;

            foreach (SendSignal sendSignal in message.SendSignals)
            {
                IRec09CanSendElementRecord elementRecord = null;

                if (sendSignal.Signal is ConstantSignal)
                {
                    uint byteOfs = offset % 8;
                    int byteIndex = (int)(offset / 8);

                    byte[] constData = CalculateData((ConstantSignal)sendSignal.Signal, byteOfs);

                    for (int i = 0; i < constData.Length; i++)
                    {
                        if (i + byteIndex < dataSize)
                        {
                            data[i + byteIndex] |= constData[i];
                        }
                    }
                }
                else if (sendSignal.Signal is Channel)
                {
                    Channel channel = (Channel)sendSignal.Signal;
                    elementRecord = CreateCanSendElement(channel);
                }
                else if (sendSignal.Signal is CarrierSignal)
                {
                    CarrierSignal signal = (CarrierSignal)sendSignal.Signal;
                    elementRecord = CreateCanSendElement(signal);
                }
                else
                {
                    continue;
                }

                if (elementRecord != null)
                {
                    elementRecord.ElementType.Offset = (int)offset;
                    elementRecord.ElementType.BigEndian = false;

                    if (!this.messageElements.ContainsKey(result))
                    {
                        this.messageElements[result] = new List<IRec09CanSendElementRecord>();
                    }

                    this.messageElements[result].Add(elementRecord);
                }

                offset += sendSignal.Signal.SignalType.DataSize;
            }

            uint realSize = ((offset + 7) / 8);
            byte[] resultData = new byte[realSize];
            Array.Copy(data, resultData, realSize);

            if (message.Dlc < 0)
            {
                message.Dlc = DLC.FromLen(realSize);
            }

            int recordDlc = message.Dlc;
            if (!(this.dataLogger is UniCan3Logger))
            {
                if (message.RemoteFrame)
                {
                    recordDlc = 0;
                }

                if (recordDlc > 8)
                {
                    recordDlc = 8;
                }
            }

            result.SetData(recordDlc, resultData);

            return result;
        }

        /// <summary>
        /// Creates a SendElement for the given carrier signal.
        /// </summary>
        /// <param name="signal">The carrier signal.</param>
        /// <returns>The ucfs format of the carrier signal.</returns>
        private IRec09CanSendElementRecord CreateCanSendElement(CarrierSignal signal)
        {
            IRec09CanSendElementRecord element = this.provider.CreateCanSendElementRecord();
            element.Source = GetSignalNo(signal, this.currentDaq);
            element.SourceType = 1;
            element.ElementType = GetSignalType(signal);
            return element;
        }

        /// <summary>
        /// Gets the element type from a given channel.
        /// The element type is the type of the underlying ecu signal.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>The underlying signal type.</returns>
        /// <exception cref="UnexpectedTypeException">
        /// The given channel has an unexpected signal type.
        /// </exception>
        /// <exception cref="ArgumentNullException">The given channel has no signal.</exception>
        private IRec09SignalType GetElementType(Channel channel)
        {
            while (!(channel.Signal is CarrierSignal) 
                && (channel.Signal != null))
            {
                if (channel.Signal is Channel)
                {
                    channel = (Channel)channel.Signal;
                }
                else
                {
                    throw ExceptionRaiser.UnexpectedType(channel.Signal.GetType(), typeof(Channel));
                }
            }

            if (channel.Signal != null)
            {
                return GetSignalType(channel.Signal as CarrierSignal);
            }

            throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod(), 0);
        }

        /// <summary>
        /// Creates send elements for a given channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>The ucfs format of a send element.</returns>
        private IRec09CanSendElementRecord CreateCanSendElement(Channel channel)
        {
            IRec09CanSendElementRecord element = this.provider.CreateCanSendElementRecord();
            element.Source = GetSignalNo(channel, this.currentDaq);
            element.SourceType = 2;
            element.ElementType = GetElementType(channel);
            return element;
        }

        /// <summary>
        /// Creates a SendGroup for a given group.
        /// </summary>
        /// <param name="group">An abstract send group</param>
        /// <returns>A SendGroup.</returns>
        private IRec09CanSendGroupRecord CreateSendGroup(ISendGroup group)
        {
            IRec09CanSendGroupRecord groupRecord = this.provider.CreateCanSendGroupRecord();
            groupRecord.Number = this.sendGroupNo++;

            IRec09TriggerRecord trigger = CreateTrigger(group.Trigger, -1);
            groupRecord.Trigger = trigger != null ? trigger.Number : ProtocolNoTriggerSetting;

            if (string.IsNullOrEmpty(group.ShortName))
            {
                groupRecord.Name = group.Name;
            }
            else
            {
                groupRecord.Name = group.ShortName;
            }

            return groupRecord;
        }

        /// <summary>
        /// Creates the message groups for the given send group.
        /// </summary>
        /// <param name="group">A send group.</param>
        /// <returns>A list of send message groups.</returns>
        private Collection<IRec09CanSendGroupRecord> CreateMessageGroups(MessageSendGroup group)
        {
            Collection<IRec09CanSendGroupRecord> recordGroups = new Collection<IRec09CanSendGroupRecord>();

            foreach (Sequence sequence in group.Sequence)
            {
                IRec09CanSendGroupRecord groupRecord = CreateSendGroup(group);
                recordGroups.Add(groupRecord);
                groupRecord.InitRequired = sequence.InitRequired;

                if (sequence.Init != null && sequence.Init.Active)
                {
                    groupRecord.InitInterruptible = sequence.Init.Interruptible;
                    WriteSendMessages(sequence.Init, groupRecord.Number, sequence, 0);
                }

                if (sequence.Repeat != null && sequence.Repeat.Active)
                {
                    WriteSendMessages(sequence.Repeat, groupRecord.Number, sequence, 1);

                    groupRecord.CycleDelay = (long)sequence.CycleDelay;
                    groupRecord.Rate = (long)sequence.Repeat.Rate;
                }

                if (sequence.Finish != null && sequence.Finish.Active)
                {
                    groupRecord.FinishInterruptible = sequence.Finish.Interruptible;
                    WriteSendMessages(sequence.Finish, groupRecord.Number, sequence, 2);
                }

                groupRecord.GroupType = 2;
            }

            return recordGroups;
        }
        
        /// <summary>
        /// Writes the send messages.
        /// </summary>
        /// <param name="messageSequence">The message sequence.</param>
        /// <param name="group">The group number.</param>
        /// <param name="sequence">The output.</param>
        /// <param name="sequenceNumber">The sequence number.</param>
        private void WriteSendMessages(MessageSequence messageSequence, int group, Sequence sequence, int sequenceNumber)
        {
            foreach (CanSendMessage msg in messageSequence.Messages)
            {
                IRec09CanSendMessageRecord message = CreateSendMessage(msg);

                if (!this.groupToMessages.ContainsKey(group))
                {
                    this.groupToMessages[group] = new Collection<IRec09CanSendMessageRecord>();
                }

                this.groupToMessages[group].Add(message);
                message.GroupNumber = group;
                message.Destination = (int)sequence.Output.InterfaceNumber;
                message.ListNumber = sequenceNumber;
            }
        }

        /// <summary>
        /// Creates a 'meta config' that contains the whole config when reading a Mf4 file.
        /// </summary>
        /// <param name="config">The currently selected configuration.</param>
        private void CreateMetaConfig(RecordingConfiguration config)
        {
            attributes.Add(CreateString(MetaDescription, 0, 0, config.Comment));
            attributes.Add(CreateString(MetaConfigUuid, 0, 0, this.dataLogger is UniCan3Logger ? config.Guid3.ToString() : config.Guid.ToString()));
            Uri config_uri = new Uri(config.Summary.FileName);
            string fileName = Path.Combine(Path.GetDirectoryName(config_uri.LocalPath), config.FileName);
            attributes.Add(CreateString(MetaConfigPath, 0, 0, fileName));

            try
            {
                byte[] fileBytes = File.ReadAllBytes(fileName);
                attributes.Add(CreateData(MetaConfigContent, 0, 0, fileBytes));
            }
            catch(IOException)
            {
            }
        }

        /// <summary>
        /// Creates a rec09 binary attribute.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="type">The reference type.</param>
        /// <param name="refNo">The reference number.</param>
        /// <param name="data">The reference counter.</param>
        /// <returns>The formated rec09 binary attribute.</returns>
        private IRec09AttributeRecord CreateData(string name, IRec09ReferenceType type, int refNo, byte[] data)
        {
            IRec09BinaryAttributeRecord attribute = this.provider.CreateBinaryAttributeRecord();
            attribute.Name = name;
            attribute.Reference = (uint)refNo;
            attribute.ReferenceType = type;
            attribute.Value = data;
            return attribute;
        }
        
        /// <summary>
        /// Checks all overlaps in transport layer records. 
        /// </summary>
        private void RemoveTPOverlaps()
        {
            //Dictionary <key, list>: key = sourceID, list = list of mixture possibilities
            Dictionary<int, Collection<IRec09J1939TPRangeRecord>> tpRanges = new Dictionary<int, Collection<IRec09J1939TPRangeRecord>>();

            for (int iterator = 0; iterator < this.transportRecords.Count; iterator--, iterator++)
            {
                IRec09J1939TPRangeRecord fact = this.transportRecords[iterator];
                IRec09J1939TPRangeRecord preFact = fact;
                this.transportRecords.RemoveAt(iterator);

                if (tpRanges.ContainsKey(preFact.Source))
                {
                    for (int i = 0; i < tpRanges[fact.Source].Count; i++)
                    {
                        IRec09J1939TPRangeRecord state = tpRanges[fact.Source][i];
                        if (preFact.Value <= state.Mask + 1 
                            && preFact.Mask + 1 >= state.Value
                            && !preFact.MaskValue)
                        {
                            // calculate new filter values
                            int minValue = Math.Min(preFact.Value, state.Value);
                            int maxValue = Math.Max(preFact.Mask, state.Mask);

                            tpRanges[fact.Source].RemoveAt(i);
                            i--;

                            int da = (int)((minValue & (0xFF << 8)) >> 8);
                            int da2 = (int)((maxValue & (0xFF << 8)) >> 8);

                            preFact.SetSA((int)(minValue & 0xFF), (int)(maxValue & 0xFF));
                            preFact.SetDA(da, da2);
                            preFact.SetPG((int)((minValue & 0x3FFFF00) >> 8), (int)((maxValue & 0x3FFFF00) >> 8));
                        }
                    }
                }
                else
                {
                    tpRanges.Add(fact.Source, new Collection<IRec09J1939TPRangeRecord>());
                }

                tpRanges[fact.Source].Add(preFact);
            }

            foreach (var source in tpRanges.Values)
            {
                foreach (IRec09J1939TPRangeRecord item in source)
                {
                    this.transportRecords.Add(item);
                }
            }
        }

        /// <summary>
        /// Filters all overlaps in the filter records. 
        /// </summary>
        private void RemoveFilterOverlaps()
        {
            //Dictionary <key, list>: key = messageId, list = list of ranges which contains this messageId
            Dictionary<int, Collection<IRec09IdRangeRecord>> filterRanges = new Dictionary<int, Collection<IRec09IdRangeRecord>>();

            for (int iterator = 0; iterator < this.filter.Count; iterator++)
            {
                IRec09FilterRecord fact = this.filter[iterator];

                if (fact is IRec09IdRangeRecord)
                {
                    IRec09IdRangeRecord preFact = fact as IRec09IdRangeRecord;
                    this.filter.RemoveAt(iterator);

                    //compare the new fact with all known facts
                    if (filterRanges.ContainsKey(preFact.DataSource))
                    {
                        for (int i = 0; i < filterRanges[fact.DataSource].Count; i++)
                        {
                            IRec09IdRangeRecord state = filterRanges[fact.DataSource][i];


                            //reduce facts (due to transitivity and symmetry: f1 overlaps f2 - 4 cases)
                            if (preFact.FirstCanId.Id <= state.LastCanId.Id + 1 
                                && preFact.LastCanId.Id + 1 >= state.FirstCanId.Id
                                && preFact.AssignementNumber == state.AssignementNumber
                                && preFact.AssignementType == state.AssignementType)
                            {
                                // calculate new filter values
                                preFact.FirstCanId.Id = Math.Min(preFact.FirstCanId.Id, state.FirstCanId.Id);
                                preFact.LastCanId.Id = Math.Max(preFact.LastCanId.Id, state.LastCanId.Id);

                                //forget the old one, because it is a part of the new one.
                                filterRanges[fact.DataSource].RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    else
                    {
                        //no fact about this msgId is known
                        filterRanges.Add(preFact.DataSource, new Collection<IRec09IdRangeRecord>());
                    }

                    //add the new fact to the knownledge base
                    filterRanges[fact.DataSource].Add(preFact);
                    iterator--;
                }
            }

            foreach (var source in filterRanges.Values)
            {
                foreach (IRec09IdRangeRecord item in source)
                {
                    this.filter.Add(item);
                }
            }
        }

        /// <summary>
        /// Finds all protocol devices referred in given daqLists or have a valid block object.
        /// </summary>
        /// <param name="config">The configuration.</param>
        private void CompileProtocolDevices(RecordingConfiguration config)
        {
            foreach (var channels in this.signalToChannels.Values)
            {
                IProtocolChannel channel = channels[0] as IProtocolChannel;

                if (channel != null && !this.daqLists.Contains(channel.List))
                {
                    this.daqLists.Add(channel.List);
                }
            }

            foreach (ISignalSource source in config.SignalSources)
            {
                A2LStorage store = source as A2LStorage;
                if (store != null)
                {
                    foreach (ProtocolDevice item in store.Devices)
                    {
                        foreach (DaqList daqList in item.Daq.DaqLists)
                        {
                            if (this.daqLists.Contains(daqList) && !this.protDevs.Contains(item))
                            {
                                this.protDevs.Add(item);
                                break;
                            }
                        }

                        if (item.Block != null && item.Block.Active && !this.protDevs.Contains(item))
                        {
                            this.protDevs.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compiles a dictionary daq to prot.dev.
        /// </summary>
        /// <param name="config">The recording configuration.</param>
        private void CompileLookupProtDevs(RecordingConfiguration config)
        {
            foreach (ISignalSource source in config.SignalSources)
            {
                A2LStorage store = source as A2LStorage;
                if (store != null)
                {
                    foreach (ProtocolDevice item in store.Devices)
                    {
                        foreach (DaqList daqList in item.Daq.DaqLists)
                        {
                            this.daqListDevs.Add(daqList, item);
                        }
                    }
                }
            }
        }
        
        #endregion
    }
}
