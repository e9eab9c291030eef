using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals;
using DE.Velmerix.UniConf.Base.Model.SendGroups;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// The helpers of the Rec09 creation: numbering, interfaces, groups, channels, signals, triggers and conditions.
    /// </summary>
    public partial class Rec09Creator : IMeasureCreator, IConfigCreator, IDisposable
    {
        #region triggers

        /// <summary>
        /// Creates the record of a trigger once (later calls answer the same record). Its on and off lists become
        /// terms in postfix order: an operand is a condition number, AND and OR join the two terms before them.
        /// </summary>
        /// <param name="source">The trigger; null gives null.</param>
        /// <param name="number">The trigger number, -1 for the next free one.</param>
        /// <returns>The trigger record.</returns>
        private IRec09TriggerRecord CreateTrigger(ITrigger source, int number)
        {
            if (source == null)
            {
                return null;
            }

            IRec09TriggerRecord record;
            if (this.trigger.TryGetValue(source, out record))
            {
                return record;
            }

            record = this.provider.CreateTriggerRecord();
            // GetFreeTriggerNo runs before the Add below, so the new record does not count as
            // using a number.
            record.Number = number >= 0 ? number : GetFreeTriggerNo();
            record.Name = source.Name;
            record.InitialState = source.InitialState;
            var followUp = this.provider.CreateTimeInterval();
            // The 1000L makes the product a long, so large times do not overflow int. GPS poll
            // rates get the same factor; channel rates are already in µs and go in unscaled.
            followUp.Interval = source.FollowUpTime * 1000L;
            record.FollowUpTime = followUp;
            record.SuppressLogEvent = source.SuppressLogEvent;
            record.ChangeCount = source.ChangeCount;
            // The record is stored before its terms are written. A call for the same trigger made
            // while the terms are written therefore gets this record, not a second one with
            // another number.
            this.trigger.Add(source, record);

            record.OnTermCount = WriteTerms(source.OnList, record.SetOnTerm);
            record.OffTermCount = WriteTerms(source.OffList, record.SetOffTerm);
            return record;
        }

        /// <summary>
        /// The lowest trigger number no trigger record has.
        /// </summary>
        private int GetFreeTriggerNo()
        {
            // This takes the lowest gap, e.g. used {0, 1, 3} gives 2. Each call scans all trigger
            // records.
            var used = new HashSet<int>(this.trigger.Values.Select(t => t.Number));
            var number = 0;
            while (used.Contains(number))
            {
                number++;
            }

            return number;
        }

        /// <summary>
        /// Writes the terms of a trigger list through setTerm.
        /// </summary>
        /// <returns>The number of terms.</returns>
        private int WriteTerms(IBoolExpression list, SetTerm setTerm)
        {
            var terms = new List<TriggerListElement>();
            if (list != null)
            {
                // A null list gives no terms and a count of 0.
                FlattenTerms(list, false, terms);
            }

            for (var i = 0; i < terms.Count; i++)
            {
                setTerm(i, terms[i].Operand, terms[i].Negation, terms[i].Op);
            }

            return terms.Count;
        }

        /// <summary>
        /// Puts the expression into terms in postfix order; a negation goes onto the term of its operand.
        /// The conditions it names get their records.
        /// </summary>
        private void FlattenTerms(IExpression expression, bool negation, List<TriggerListElement> terms)
        {
            if (expression is Negation not)
            {
                // Two negations cancel, so NOT NOT A is written as plain A.
                FlattenTerms(not.Expression, !negation, terms);
            }
            else if (expression is BracketExpression bracket)
            {
                FlattenTerms(bracket.Value ?? bracket.Expression, negation, terms);
            }
            else if (expression is AndExpression || expression is OrExpression)
            {
                var binary = (IBinaryExpression)expression;
                // Both operands are flattened without the outer negation, which goes onto the
                // operator term. NOT (A AND B) becomes A, B, AND with Negation set.
                FlattenTerms(binary.Left, false, terms);
                FlattenTerms(binary.Right, false, terms);
                terms.Add(new TriggerListElement { Operand = -1, Negation = negation, Op = expression is AndExpression ? TermAnd : TermOr });
            }
            else if (expression is ConstExpression constant && constant.Value is Condition condition)
            {
                var record = (IRec09ConditionRecord)CreateCondition(condition);
                // Conditions are kept by Id; the first record stored under an Id stays.
                if (!this.conditions.ContainsKey(condition.Id))
                {
                    this.conditions.Add(condition.Id, record);
                }

                terms.Add(new TriggerListElement { Operand = record.Number, Negation = negation, Op = TermOperand });
            }
            else if (expression is ConstExpression boolean && boolean.Value is bool value)
            {
                // A constant term always stands for true and carries its falseness in Negation.
                // false gives Negation true; NOT false gives Negation false.
                terms.Add(new TriggerListElement { Operand = -1, Negation = value == negation, Op = TermConstant });
            }
            else
            {
                // A null expression is reported as type object.
                throw ExceptionRaiser.UnexpectedType(expression == null ? typeof(object) : expression.GetType(), typeof(IBoolExpression));
            }
        }

        #endregion

        #region numbering

        /// <summary>
        /// Gives the number of a channel (a channel record's number) or of a signal (a signal record's number, one per
        /// DAQ list the signal is measured in), numbering it when first asked.
        /// </summary>
        /// <param name="signal">A channel or a carrier signal.</param>
        /// <param name="daq">The DAQ list a measurement is taken with, else null.</param>
        /// <returns>The number.</returns>
        private int GetSignalNo(ISignal signal, DaqList daq)
        {
            var isChannel = signal is AbstractChannel;
            // Channels and non-measurement signals are keyed by themselves. A measurement is keyed
            // with its DAQ list, so the same measurement in two lists gets two numbers.
            object key = isChannel || !(signal is Measurement) ? signal : (object)Tuple.Create(signal, daq);

            int number;
            if (!this.numbers.TryGetValue(key, out number))
            {
                if (isChannel)
                {
                    // Channels and signals count separately, each from 0 up to MaxSignalNumbers -
                    // 1; asking for one more throws.
                    if (this.channelNo >= MaxSignalNumbers)
                    {
                        throw ExceptionRaiser.InvalidOperation(ResLoggerConfig.NumberOfChannelsExceeded);
                    }

                    number = this.channelNo++;
                }
                else
                {
                    if (this.signalNo >= MaxSignalNumbers)
                    {
                        throw ExceptionRaiser.InvalidOperation(ResLoggerConfig.NumberOfSignalsExceeded);
                    }

                    number = this.signalNo++;
                }

                this.numbers.Add(key, number);

                // the overview names the configuration's own signals and channels
                ISignal known;
                // Only the configuration's own object under that identifier is named, and the
                // first number it gets stays.
                if (this.currentConfig != null && this.currentConfig.Signals.TryGetValue(signal.Identifier, out known)
                    && known == signal && !this.signalNos.ContainsKey(signal.Identifier))
                {
                    this.signalNos.Add(signal.Identifier, number);
                }
            }

            return number;
        }

        /// <summary>
        /// Gives the number of a group: channel groups count from 0, message groups from 8 (all from 0 where the
        /// logger numbers its groups in one row).
        /// </summary>
        private int GetGroupNo(IGroup group)
        {
            int number;
            if (!this.groupNos.TryGetValue(group.Identifier, out number))
            {
                // With unified numbering, message groups share the channel group counter. Numbers
                // are kept per group identifier, so each group is numbered once.
                number = (this.bUnifGrpNo || !(group is MessageGroup)) ? this.channelGroupNo++ : this.messageGroupNo++;
                this.groupNos.Add(group.Identifier, number);
            }

            return number;
        }

        /// <summary>
        /// Gives the number of the logger interface the signal source is assigned to, 0 if none (system).
        /// </summary>
        private int GetSourceInterface(ISignalSource source)
        {
            var loggerInterface = FindInterface(source);
            return loggerInterface == null ? 0 : (int)loggerInterface.InterfaceNumber;
        }

        /// <summary>
        /// Gives the interface of a protocol device as the ECU records take it: the interface number in bits 0 to 3,
        /// the virtual interface number in bits 4 to 7.
        /// </summary>
        private int GetDeviceInterface(ProtocolDevice device)
        {
            var loggerInterface = FindInterface(device.Source);
            if (loggerInterface == null)
            {
                return 0;
            }

            // Each part is cut to 4 bits. Example: interface 3 with virtual interface 2 gives 0x23
            // = 35.
            return (int)((loggerInterface.InterfaceNumber & 0xF) | ((loggerInterface.VirtInterfaceNumber & 0xF) << 4));
        }

        private LoggerInterface FindInterface(ISignalSource source)
        {
            if (source == null || this.currentConfig == null)
            {
                return null;
            }

            // The first interface whose signal sources contain the source wins.
            return this.currentConfig.Interfaces.FirstOrDefault(i => i.SignalSource.Contains(source));
        }

        #endregion

        #region interfaces

        /// <summary>
        /// Creates the record of a CAN or Ethernet interface of the configuration; the other kinds are written
        /// elsewhere (digital outputs with their outputs, modem and GPS when GPS signals are measured).
        /// </summary>
        private IRec09InterfaceRecord CreateInterface(LoggerInterface loggerInterface, RecordingConfiguration config)
        {
            var port = (int)loggerInterface.InterfaceNumber;

            if (loggerInterface.HWInterface is Interfaces.Can can)
            {
                var record = CreateInterface(can, port, config);
                if (record != null)
                {
                    // A port is noted only when a record was made for it.
                    this.canInterfaces.Add(port);
                    if (can.J1939Coexistence)
                    {
                        this.j1939CoexIntf.Add(port);
                    }
                }

                return record;
            }

            if (loggerInterface.HWInterface is Interfaces.Ethernet ethernet)
            {
                var record = CreateInterface(ethernet, port, config);
                if (record != null)
                {
                    this.ethInterfaces.Add(port);
                }

                return record;
            }

            return null;
        }

        /// <summary>
        /// Creates the record of a digital output.
        /// </summary>
        private IRec09InterfaceRecord CreateInterface(LoggerOutput output)
        {
            var record = this.provider.CreateDigOutIfRecord();
            record.PortNumber = (int)output.Output.InterfaceNumber;
            this.digitalNo++;
            return record;
        }

        /// <summary>
        /// Creates the record of the modem (its port is given by the caller).
        /// </summary>
        private IRec09InterfaceRecord CreateInterface(Modem modem)
        {
            return this.provider.CreateModemIfRecord();
        }

        /// <summary>
        /// Creates the record of the GPS receiver: its port (as configured, else 1), protocol and poll rate.
        /// </summary>
        private IRec09InterfaceRecord CreateInterface(Gps receiver)
        {
            var record = this.provider.CreateGpsIfRecord();
            var loggerInterface = this.currentConfig?.Interfaces.FirstOrDefault(i => i.HWInterface == receiver);
            // Port 1 is used when the receiver is not one of the configuration's interfaces, as
            // with the default Gps made in UpdateGpsRecord.
            record.PortNumber = loggerInterface != null ? (int)loggerInterface.InterfaceNumber : 1;
            record.Protocol = (IRec09GpsProtocol)(int)receiver.Protocol;
            var rate = this.provider.CreateTimeInterval();
            // A poll rate lowered by the measured channels takes precedence over the receiver's
            // own.
            rate.Interval = (this.gpsPollRate != 0 ? this.gpsPollRate : receiver.PollRate) * 1000L;
            record.PollRate = rate;
            return record;
        }

        /// <summary>
        /// Notes that a GPS signal is measured: the GPS receiver (the configured one, else one with its defaults) is
        /// written, polled at least as fast as the fastest channel of the signal.
        /// </summary>
        private void UpdateGpsRecord(SystemSignal signal)
        {
            if (this.gps == null)
            {
                // The receiver is chosen once: the first Gps among the interfaces, else a new one
                // with its defaults.
                this.gps = this.currentConfig?.Interfaces.Select(i => i.HWInterface).OfType<Gps>().FirstOrDefault() ?? new Gps();
                this.gpsPollRate = this.gps.PollRate;
            }

            List<ISignal> users;
            // Only channels already noted by CreateChannel are seen here.
            if (this.signalToChannels.TryGetValue(signal, out users))
            {
                foreach (var channel in users.OfType<Channel>())
                {
                    // Integer division: 2500 µs gives 2 ms, and rates below 1000 µs give 0, which
                    // the check below skips.
                    var rate = channel.Rate / 1000; // µs to ms
                    // The rate is only ever lowered.
                    if (rate > 0 && rate < this.gpsPollRate)
                    {
                        this.gpsPollRate = rate;
                    }
                }
            }
        }

        #endregion

        #region groups and channels

        /// <summary>
        /// Creates the record of a group, the records of its channels and the filters of a message group.
        /// </summary>
        private IRec09Record WriteGroup(IGroup group)
        {
            var record = this.provider.CreateGroupRecord();
            record.Number = GetGroupNo(group);
            // The short name takes precedence when it is set.
            record.Name = string.IsNullOrEmpty(group.ShortName) ? group.Name : group.ShortName;
            record.CircularBuffer = group.BufferType == BufferType.CyclicBuffer;
            record.SetMaxSize(group.RelativeMaxSize, group.BufferMaxSize);
            record.SetMinSize(group.RelativeMinSize, group.BufferMinSize);
            record.SetPretriggerSize(group.RelativePreTriggerSize, (int)group.PretriggerSize);
            record.PretriggerTime = (int)group.PretriggerTime;
            record.Transfer = group.Transfer;

            var groupTrigger = CreateTrigger(group.Trigger, -1);
            // Without a trigger the group gets ProtocolNoTriggerSetting.
            record.TriggerNumber = groupTrigger != null ? groupTrigger.Number : ProtocolNoTriggerSetting;

            if (this.bUnifGrpNo)
            {
                // The group type is written only with unified numbering.
                record.GroupType = group is MessageGroup ? eGroupType.GTpMessage
                                 : group is EvChannelGroup ? eGroupType.GTpEventChannel
                                 : eGroupType.GTpRasterChannel;
            }

            if (group is ChannelGroupCom channelGroup)
            {
                foreach (var channel in channelGroup.Signals.OfType<AbstractChannel>())
                {
                    CreateChannel(channel, null);
                }
            }
            else if (group is MessageGroup messageGroup)
            {
                foreach (IFilter item in messageGroup.Filter)
                {
                    // Filters that give no record are skipped.
                    var filterRecord = CreateFilter(item, group);
                    if (filterRecord != null)
                    {
                        this.filter.Add(filterRecord);
                    }
                }
            }

            return record;
        }

        /// <summary>
        /// Creates the record of a channel (raster or event channel) once, with the record of the signal it measures;
        /// a cycle condition the channel drives is noted in it.
        /// </summary>
        private IRec09ChannelRecord CreateChannel(AbstractChannel channel, CycleCondition cycle)
        {
            var number = GetSignalNo(channel, this.currentDaq);

            IRec09ChannelRecord record;
            if (!this.channels.TryGetValue(number, out record))
            {
                record = this.provider.CreateChannelRecord();
                record.Number = number;
                record.Name = channel.Name;
                record.ConditionNumber = ProtocolNoTriggerSetting;
                record.GroupNumber = channel.Group != null ? GetGroupNo(channel.Group) : ProtocolNoTriggerSetting;
                var rate = this.provider.CreateTimeInterval();
                // Event channels get rate 0.
                rate.Interval = channel is EvChannel ? 0 : channel.Rate;
                record.Rate = rate;
                // The channel is stored before its source is followed, so a source chain leading
                // back to this channel ends at this record instead of recursing forever.
                this.channels.Add(number, record);

                var daq = (channel as IProtocolChannel)?.List;
                var previousDaq = this.currentDaq;
                // Nested sources are numbered with this channel's DAQ list. The caller's list
                // comes back in the finally block, even after an exception.
                this.currentDaq = daq;
                try
                {
                    var source = channel.Signal;
                    if (source is AbstractChannel sourceChannel)
                    {
                        CreateChannel(sourceChannel, null);
                        // Source type 2 is a channel source, 1 a signal, 3 a computed signal.
                        record.SourceType = 2;
                        record.SourceNumber = GetSignalNo(sourceChannel, daq);
                    }
                    else if (source is CarrierSignal carrier)
                    {
                        CreateSignal(carrier);
                        record.SourceType = 1;
                        record.SourceNumber = GetSignalNo(carrier, daq);

                        List<ISignal> users;
                        if (!this.signalToChannels.TryGetValue(carrier, out users))
                        {
                            users = new List<ISignal>();
                            this.signalToChannels.Add(carrier, users);
                        }

                        users.Add(channel);
                        // Only XCP measurements of predefined lists are counted; anything else
                        // returns at once.
                        CountPredefinedElement(daq, carrier as Measurement);
                    }
                    else if (source != null)
                    {
                        // computed (virtual) signals: numbered apart, computed from their operands by the reader
                        record.SourceType = 3;
                        record.SourceNumber = this.virtualNo++;
                    }
                }
                finally
                {
                    this.currentDaq = previousDaq;
                }
            }

            // The cycle condition is applied on every call, so a later call with another cycle
            // overwrites the condition number.
            if (cycle != null)
            {
                record.ConditionNumber = GetConditionNo(cycle);
            }

            return record;
        }

        /// <summary>
        /// A measurement of a predefined DAQ list: the ECU sends the list as it is, so the list is written up to the
        /// element's last byte at least, and the elements before it get their signals too.
        /// </summary>
        private void CountPredefinedElement(DaqList list, Measurement measurement)
        {
            if (measurement == null || !(list is XcpDaqList xcpList) || !xcpList.Predefined)
            {
                return;
            }

            var position = 0;
            var entries = new List<OdtEntry>();
            foreach (OdtEntry entry in list.Entries)
            {
                // position is the byte count through this entry, e.g. sizes 2, 4, 1 with the
                // measurement in the third give 7.
                position += (int)entry.Size;
                entries.Add(entry);
                if (entry.Variables.Contains(measurement)
                    || entry.Variables.Any(v => v is IndexedMeasurement indexed && indexed.Signal == measurement))
                {
                    int counted;
                    this.predefinedCount.TryGetValue(list, out counted);
                    // The count only grows. A measurement lying before the counted position adds
                    // nothing, since those entries already have their signals.
                    if (position > counted)
                    {
                        this.predefinedCount[list] = position;
                        ProtocolDevice device;
                        this.daqListDevs.TryGetValue(list, out device);
                        foreach (var variable in entries.SelectMany(e => e.Variables))
                        {
                            // Only missing devices are set, taken from the list's device, which is
                            // null if the list has none.
                            if (variable.MeasureDevice == null)
                            {
                                variable.MeasureDevice = device;
                            }

                            CreateSignal(variable);
                        }
                    }

                    // The search stops at the first entry holding the measurement.
                    return;
                }
            }
        }

        /// <summary>
        /// Orders the channel records by group and then by number.
        /// </summary>
        private ICollection<IRec09ChannelRecord> RearrangeChannels(Dictionary<int, IRec09ChannelRecord> records)
        {
            // This is a new list ordered by group number, then by channel number.
            return records.Values.OrderBy(c => c.GroupNumber).ThenBy(c => c.Number).ToList();
        }

        #endregion

        #region signals

        /// <summary>
        /// Creates the record of a signal under its number.
        /// </summary>
        private IRec09SignalRecord CreateNewSignal(CarrierSignal signal, int number)
        {
            var record = this.provider.CreateSignalRecord();
            record.Number = number;
            record.Name = signal.Name;
            record.Identifier = GetIdentifier(signal);
            record.SourceType = GetSourceType(signal);
            // System signals always get source 0.
            record.Source = record.SourceType == IRec09SourceType.System ? 0 : GetSourceInterface(signal.MeasureDevice?.Source);
            record.SignalType = GetSignalType(signal);
            this.signals.Add(number, record);
            return record;
        }

        private static IRec09SourceType GetSourceType(CarrierSignal signal)
        {
            if (signal is PduSignal)
            {
                return IRec09SourceType.Pdu;
            }

            if (signal is SystemSignal)
            {
                return IRec09SourceType.System;
            }

            if (signal is Parameter)
            {
                return IRec09SourceType.J1939;
            }

            if (signal is CanSignal)
            {
                return IRec09SourceType.Can;
            }

            if (signal is DiagnoseSignal)
            {
                return IRec09SourceType.Odbii;
            }

            // The checks run in order, so the kinds above take precedence. An indexed measurement
            // is classed by its base signal, and a signal that is neither CCP variable nor on a
            // CCP device counts as XCP.
            var measurement = signal is IndexedMeasurement indexed ? indexed.Signal : signal;
            if (measurement is CcpVariable || signal.MeasureDevice is CcpDevice)
            {
                return IRec09SourceType.Ccp;
            }

            return IRec09SourceType.Xcp;
        }

        /// <summary>
        /// Gives the record type of a signal's value: a float type for float and double values, a byte field for
        /// values longer than 64 bits, else a bit field; its offset is the signal's bit offset.
        /// </summary>
        private IRec09SignalType GetSignalType(CarrierSignal signal)
        {
            var type = signal.SignalType;
            var bigEndian = signal.ByteOrder == ByteOrder.MsbFirst;
            IRec09SignalType result;

            if (type.BaseType == SignalBaseType.Float || type.BaseType == SignalBaseType.Double)
            {
                var floatType = this.provider.CreateFloatSignalType();
                floatType.Size = (int)type.DataSize;
                result = floatType;
            }
            else if (type.DataSize > 64)
            {
                var byteType = this.provider.CreateByteFieldSignalType();
                // The size is in whole bytes, rounded up: 65 bits gives 9 bytes.
                byteType.Size = (int)((type.DataSize + 7) / 8);
                result = byteType;
            }
            else
            {
                var bitType = this.provider.CreateBitFieldSignalType();
                bitType.Size = (int)type.DataSize;
                bitType.Signed = type.BaseType == SignalBaseType.Signed;
                result = bitType;
            }

            result.Offset = (int)signal.DataOffset;
            result.BigEndian = bigEndian;
            return result;
        }

        /// <summary>
        /// Gives the bytes of a constant's raw value, starting bitOffset bits into the first byte (Intel order).
        /// </summary>
        private static byte[] CalculateData(ConstantSignal signal, uint bitOffset)
        {
            var type = signal.SignalType;
            var size = type.DataSize;
            var value = signal.Value;
            // The function is inverted only when a value is present, turning the physical value
            // into the raw one.
            if (value != null && signal.Function != null && value.CurrentValue != null)
            {
                value = signal.Function.Invert(value);
            }

            ulong raw = 0;
            if (value != null && value.CurrentValue != null)
            {
                switch (type.BaseType)
                {
                    case SignalBaseType.Float:
                        // The cast through uint zero-extends, so a negative float's bit pattern
                        // fills only the low 32 bits.
                        raw = (uint)BitConverter.SingleToInt32Bits(Convert.ToSingle(value.CurrentValue, CultureInfo.InvariantCulture));
                        break;
                    case SignalBaseType.Double:
                        raw = (ulong)BitConverter.DoubleToInt64Bits(Convert.ToDouble(value.CurrentValue, CultureInfo.InvariantCulture));
                        break;
                    case SignalBaseType.Unsigned:
                        // Math.Round on decimal rounds halves to even (2.5 gives 2). A negative
                        // value makes Convert.ToUInt64 throw OverflowException.
                        raw = Convert.ToUInt64(Math.Round(Convert.ToDecimal(value.CurrentValue, CultureInfo.InvariantCulture)));
                        break;
                    default:
                        // A signed value keeps its two's complement pattern here; the mask below
                        // cuts it to the signal's size.
                        raw = unchecked((ulong)Convert.ToInt64(Math.Round(Convert.ToDecimal(value.CurrentValue, CultureInfo.InvariantCulture))));
                        break;
                }
            }

            if (size < 64)
            {
                // The guard is needed at 64 bits: C# masks a ulong shift count to six bits, so 1UL
                // << 64 is 1 and the mask would be 0, wiping the value. Size 0 gives a mask of 0
                // and so raw 0. Example: -1 at 8 bits becomes 0xFF.
                raw &= (1UL << (int)size) - 1;
            }

            // UInt128 keeps the bits a 64-bit value loses when shifted by up to 64. Example: raw
            // 0x1FF, size 9, offset 3 gives 0xFF8, two bytes F8 0F.
            var shifted = (UInt128)raw << (int)bitOffset;
            var data = new byte[(bitOffset + size + 7) / 8];
            for (var i = 0; i < data.Length; i++)
            {
                // Byte i takes bits 8i to 8i+7, so the first byte is the least significant.
                data[i] = (byte)(shifted >> (8 * i));
            }

            return data;
        }

        #endregion

        #region conditions

        /// <summary>
        /// Gives the condition type of a signal condition: 0 range, 1 change (also asymmetric), 2 directed change.
        /// </summary>
        private static int GetConditionType(AbstractSignalCondition condition)
        {
            // DirectedChangeCondition is checked before SignalChangeCondition because it is one
            // too. An asymmetric change falls through to type 1.
            if (condition is RangeCondition)
            {
                return 0;
            }

            if (condition is DirectedChangeCondition)
            {
                return 2;
            }

            if (condition is SignalChangeCondition)
            {
                return 1;
            }

            throw ExceptionRaiser.UnexpectedType(condition.GetType(), typeof(RangeCondition));
        }

        /// <summary>
        /// Puts the limits of a signal condition into its record, in the signal's raw values: the range of a range
        /// condition; the change that sets a change condition (below -delta or above +delta; an asymmetric change
        /// has its own delta downwards, a directed change only its direction).
        /// </summary>
        private static void FillCondition(IRec09ConditionRecord record, AbstractSignalCondition condition)
        {
            var signal = condition.Signal;
            // Without a signal, the record's limits are left as they are.
            if (signal == null)
            {
                return;
            }

            if (condition is RangeCondition range)
            {
                record.LowerLimit = ToRaw(signal, range.Min);
                record.UpperLimit = ToRaw(signal, range.Max);
            }
            else if (condition is SignalChangeCondition change)
            {
                var delta = ToRawDelta(signal, change.Delta);
                record.InnerSphere = change.InnerSphere;
                if (change is AsymetricChangeCondition asymmetric)
                {
                    // The downward limit comes from the opposite delta and is made negative.
                    record.LowerLimit = -ToRawDelta(signal, asymmetric.DeltaOpposite);
                    record.UpperLimit = delta;
                }
                else if (change is DirectedChangeCondition directed)
                {
                    // A directed delta of 5 gives [-5, 0] descending and [0, 5] ascending.
                    record.LowerLimit = directed.DescendingDirection ? -delta : 0;
                    record.UpperLimit = directed.DescendingDirection ? 0 : delta;
                }
                else
                {
                    record.LowerLimit = -delta;
                    record.UpperLimit = delta;
                }
            }
        }

        private static double ToRaw(ISignal signal, Value value)
        {
            if (value == null || value.CurrentValue == null)
            {
                // A missing value counts as 0.
                return 0;
            }

            var raw = signal.Function != null ? signal.Function.Invert(value) : value;
            return Convert.ToDouble(raw.CurrentValue, CultureInfo.InvariantCulture);
        }

        private static double ToRawDelta(ISignal signal, Value delta)
        {
            if (delta == null || delta.CurrentValue == null)
            {
                return 0;
            }

            // The zero has the delta's own value type, so Invert gets the same kind of value.
            var zero = new Value(delta.ValueType);
            switch (delta.CurrentValue)
            {
                case double _:
                    zero.CurrentValue = 0.0;
                    break;
                case ulong _:
                    zero.CurrentValue = 0UL;
                    break;
                default:
                    zero.CurrentValue = 0L;
                    break;
            }

            // Taking raw(delta) - raw(0) cancels the offset of the function, and Abs keeps a
            // negative factor from flipping the sign. Example: raw = (phys - 10) / 0.5 and delta 2
            // give |-16 - (-20)| = 4.
            return Math.Abs(ToRaw(signal, delta) - ToRaw(signal, zero));
        }

        #endregion
    }
}
