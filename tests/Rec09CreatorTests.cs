/*
 * Writes logger configurations through the Rec09Creator and reads them back from a card to check
 * the records. Each test builds a RecordingConfiguration in memory, with interfaces, signal
 * sources loaded from test data, groups, channels, conditions and triggers. It then formats an
 * empty card container in a temporary folder, lets the creator from LoggerConfigCreatorFactory
 * write the configuration, and parses the "MeasurementConfig" stream record by record. Record
 * numbers are checked against the creator's Rec09Overview, which maps each model object to the
 * number it was written under, so the tests do not rely on a fixed numbering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Model.SendGroups;
using DE.Velmerix.UniConf.Base.Model.Trigger;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;
using Xunit;

namespace Tests
{
    // The A2L signal source reads through the A2LParser singleton: same collection as the parser tests.
    [Collection("A2LParser")]
    public class Rec09CreatorTests : IDisposable
    {
        /// <summary>
        /// The card folder of this test instance, named with a fresh GUID; Dispose removes it with
        /// everything in it.
        /// </summary>
        private readonly string folder;

        public Rec09CreatorTests()
        {
            this.folder = Path.Combine(Path.GetTempPath(), "rec09creator-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        private static IUcfsFactory Factory()
        {
            // All card access goes through the factory registered under "V0000", which supplies
            // the volumes, the streams and the record reader.
            return UcfsRegistry.Instance.GetFactory("V0000");
        }

        /// <summary>A formatted card in the test folder, as the creator's caller gets it.</summary>
        private string FormatCard()
        {
            // The folder becomes a velmerix-ucfsfile URI with forward slashes. Leading slashes are
            // trimmed so that a Unix path such as /tmp/x yields three slashes after the scheme,
            // not four.
            string card = "velmerix-ucfsfile:///" + this.folder.Replace('\\', '/').TrimStart('/');
            using (IUcfsVolume volume = Factory().OpenVolume(new Uri(card), false, null))
            {
                // Creates the container, of size 1 << 20 (1048576), that the creator writes its
                // streams into. The volume is closed before the card URI is handed out.
                volume.CreateContainer(1 << 20, "0815");
                volume.Close();
            }

            return card;
        }

        /// <summary>A configuration of a project summary in the test folder (the meta data name the files).</summary>
        private RecordingConfiguration NewConfiguration()
        {
            // Guid and Guid3 get separate values, so a check on Guid3 cannot pass by picking up
            // Guid.
            var config = new RecordingConfiguration { FileName = "config.ucc", Guid = Guid.NewGuid(), Guid3 = Guid.NewGuid() };
            // The summary's file name is an absolute file URI inside the test folder, and adding
            // the configuration links it to that summary.
            var summary = new ProjectSummary { FileName = new Uri(Path.Combine(this.folder, "project.ucs")).AbsoluteUri };
            summary.AddConfiguration(config);
            return config;
        }

        private static LoggerInterface AddCan(RecordingConfiguration config, uint number)
        {
            // An active CAN with bit rate 500000, sample point 80 and SJW 1. The interface number
            // becomes the port number of its CAN record.
            var can = new Can { Active = true, BitRate = 500000, SamplePoint = 80, Sjw = 1 };
            var loggerInterface = new LoggerInterface { HWInterface = can, InterfaceNumber = number, Name = "CAN" + number };
            config.AddInterface(loggerInterface);
            return loggerInterface;
        }

        /// <summary>Reads the records of a stream of the card.</summary>
        private static List<IRec09Record> ReadStream(string card, string name)
        {
            // The MeasurementConfig content provider parses the records of both streams read here,
            // MeasurementConfig and MeasurementMeta.
            var provider = (IRec09ContentProvider)Factory().GetContentProvider("MeasurementConfig");
            var records = new List<IRec09Record>();
            // A stream is addressed as the card URI followed by "?R#" and the stream name.
            using (IUcfsStream input = Factory().OpenStream(new Uri(card + "?R#" + name), false, null))
            {
                IUcfsContent content;
                // ReadFrom returns null at the end of the stream, which ends the loop; each
                // content read is cast to a record.
                while ((content = provider.ReadFrom(input)) != null)
                {
                    records.Add((IRec09Record)content);
                }

                input.Close();
            }

            return records;
        }

        [Theory]
        [InlineData(typeof(UC2P1131701))]
        [InlineData(typeof(UC3L1270401))]
        public void FactoryAnswersARec09CreatorForUniCan2AndUniCan3Loggers(Type loggerType)
        {
            // Both logger types are created through their parameterless constructors, with no
            // configuration attached.
            var logger = (IDataLogger)Activator.CreateInstance(loggerType);

            Assert.IsType<Rec09Creator>(LoggerConfigCreatorFactory<IMeasureCreator>.Get(logger));
        }

        [Fact]
        public void ConfigurationWithOneCanInterfaceWritesMasterAndInterfaceRecord()
        {
            var config = NewConfiguration();
            AddCan(config, 1);
            var logger = new UC3L1270401 { Configuration = config };
            string card = FormatCard();

            IMeasureCreator creator = LoggerConfigCreatorFactory<IMeasureCreator>.Get(logger);
            // ImmediateUpdate is set before writing and shows up below as the stream's
            // update-immediately property.
            creator.ImmediateUpdate = true;
            creator.WriteConfiguration(card);

            List<IRec09Record> records = ReadStream(card, "MeasurementConfig");
            // The first record is the master, carrying the UniCan3 device type for a UC3L1270401
            // and the configuration's Guid3, not its Guid. The last record is the end record.
            IRec09MasterRecord master = Assert.IsType<IRec09MasterRecord>(records[0]);
            Assert.Equal(IRec09DeviceType.UniCan3, master.DeviceType);
            Assert.Equal(config.Guid3, master.Uuid);
            IRec09CanBusIfRecord can = Assert.IsType<IRec09CanBusIfRecord>(records[1]);
            Assert.Equal(1, can.PortNumber);
            Assert.Equal(3, can.Identifier); // high-speed CAN of a UniCAN 3
            Assert.IsType<IRec09LastRecord>(records[records.Count - 1]);

            using (IUcfsStream input = Factory().OpenStream(new Uri(card + "?R#MeasurementConfig"), false, null))
            {
                // The stream properties repeat what the master holds: a device type word of 3,
                // Guid3 as text, and the immediate-update flag.
                Assert.Equal(3, ((IUcfsWordProperty)input.GetProperty(IUcfsProperty.KeyDeviceType)).Value);
                Assert.Equal(config.Guid3.ToString(), ((IUcfsStringProperty)input.GetProperty(IUcfsProperty.KeyUuid)).Value);
                Assert.True(((IUcfsBoolProperty)input.GetProperty(IUcfsProperty.KeyUpdateImmediately)).Value);
                input.Close();
            }

            // the meta attributes stand in their own stream beside the configuration
            IRec09StringAttributeRecord uuid = ReadStream(card, "MeasurementMeta").OfType<IRec09StringAttributeRecord>().Single(a => a.Name == "ConfigUuid");
            Assert.Equal(config.Guid3.ToString(), uuid.Value);
        }

        private static string Data(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "data", name);
        }

        private static DbcStorage LoadDbc(RecordingConfiguration config, LoggerInterface target, string name)
        {
            // The factory chooses the storage from the file, and it must be a DBC storage. Load
            // must succeed before the source is added both to the configuration and to the given
            // interface.
            var dbc = Assert.IsType<DbcStorage>(SignalSourceFactory.GetStorage(Data(name)));
            Assert.True(dbc.Load());
            config.AddSignalSource(dbc);
            target.AddSignalSource(dbc);
            return dbc;
        }

        private static ISignal SourceSignal(ISignalSource source, string name)
        {
            // Searches the signals of every device of the source; Single fails the test if the
            // name is missing or appears twice.
            return source.Devices.SelectMany(d => d.Signals).Single(s => s.Name == name);
        }

        private static TChannel AddChannel<TChannel>(RecordingConfiguration config, ChannelGroupCom group, TChannel channel)
            where TChannel : AbstractChannel
        {
            // Many channels may measure one signal, so the source signal is added to the
            // configuration only the first time. Each channel itself is added to both the
            // configuration and its group.
            if (!config.Signals.Values.Contains(channel.Signal))
            {
                config.AddSignal(channel.Signal);
            }

            config.AddSignal(channel);
            group.AddSignal(channel);
            return channel;
        }

        [Fact]
        public void UniCan3ConfigurationWritesGroupsChannelsSignalsTriggersAndConditionsInTheOverviewsNumbering()
        {
            var config = NewConfiguration();
            LoggerInterface can1 = AddCan(config, 1);
            LoggerInterface can2 = AddCan(config, 2);
            // A CAN on each of ports 1 and 2, one Ethernet interface and one digital output. Each
            // reappears below as an interface record or as the output's target.
            var ethernet = new LoggerInterface { HWInterface = new Ethernet { Active = true }, InterfaceNumber = 1, Name = "ETH1" };
            config.AddInterface(ethernet);
            var output = new LoggerInterface { HWInterface = new DigitalIO(), InterfaceNumber = 1, Name = "OUT1" };
            config.AddInterface(output);

            // sample.dbc is attached to CAN 1 and j1939.dbc to CAN 2; their signals are later
            // expected with the CAN and J1939 source types.
            DbcStorage dbc = LoadDbc(config, can1, "sample.dbc");
            DbcStorage j1939 = LoadDbc(config, can2, "j1939.dbc");

            // a cyclic group with two channels, an event group with one
            var cyclic = new ChannelGroup { Name = "Cyclic", ShortName = "Cyclic", Identifier = 1, BufferMaxSize = 50, RelativeMaxSize = true };
            config.AddGroup(cyclic);
            Channel speed = AddChannel(config, cyclic, new Channel(SourceSignal(dbc, "EngineSpeed")) { Name = "Speed", Rate = 10000 });
            Channel torque = AddChannel(config, cyclic, new Channel(SourceSignal(j1939, "ActualEnginePercentTorque")) { Name = "Torque", Rate = 100000 });

            // an XCP device of an A2L file on CAN 1: its variable measured in the 10 ms DAQ list
            var a2l = Assert.IsType<A2LStorage>(SignalSourceFactory.GetStorage(Data("sample.a2l")));
            // The handler is attached before Load, so the import sees the option that prefers XCP.
            a2l.ImportOptionsEvent += (sender, e) => e.Options[ImportOptions.IO_A2L_SELECT_MODE] = ImportOptions.PAR_ASM_PREFER_XCP;
            Assert.True(a2l.Load());
            config.AddSignalSource(a2l);
            can1.AddSignalSource(a2l);
            var daqList = (XcpDaqList)a2l.Devices.OfType<XcpDevice>().Single().Daq.DaqLists[0];
            var vehicleSpeed = (XcpVariable)SourceSignal(a2l, "VehicleSpeed");
            // The variable is added to the first DAQ list, and the channel then measures it
            // through that list at the list's active raster.
            Assert.True(daqList.AddElement(vehicleSpeed));
            XcpChannel xcpSpeed = AddChannel(config, cyclic, new XcpChannel(vehicleSpeed) { Name = "VehicleSpeed", List = daqList, Raster = daqList.ActiveRaster });

            // an OBD2 client on CAN 1: the engine speed parameter of the ECM
            var obd2 = new Obd2DiagStorage();
            Assert.True(obd2.CanHandle(Data(Path.Combine("diagnose", "obd2.xml"))));
            Assert.True(obd2.Load());
            config.AddSignalSource(obd2);
            can1.AddSignalSource(obd2);
            // The RPM signal of parameter 0x0C in service 1 of the first OBD2 device; the record
            // check below looks for the same SID and PID.
            var rpm = ((Obd2DiagDevice)obd2.Devices[0]).Services[1].Parameters[0x0C].Signals.Single(s => s.Name == "RPM");
            AddChannel(config, cyclic, new DiagnoseChannel(rpm) { Name = "Rpm", RequestRaster = 100000 });

            var events = new EvChannelGroup { Name = "Events", ShortName = "Events", Identifier = 2 };
            config.AddGroup(events);
            EvChannel coolant = AddChannel(config, events, new EvChannel(SourceSignal(dbc, "CoolantTemp")) { Name = "Coolant" });

            // a message group of the J1939 interface with a PG filter
            var messages = new MessageGroup { Name = "J1939", ShortName = "J1939", Identifier = 3 };
            // The filter covers exactly one PGN on CAN 2, since its first and last PGN are both
            // 0xF004.
            messages.AddFilter(new PGRangeFilter { Interface = can2, SpecificPgn = true, Pgn = 0xF004, PgnLast = 0xF004 });
            config.AddGroup(messages);

            // a range condition and a trigger: speed in range AND NOT coolant in range
            var fast = new RangeCondition(speed) { Name = "Fast", Id = 1 };
            // The limits are set as physical values in the speed channel's value type; the creator
            // writes them as raw values, checked below as 4000 and 64000.
            fast.Min = new Value(speed.ValueType) { CurrentValue = 1000.0 };
            fast.Max = new Value(speed.ValueType) { CurrentValue = 16000.0 };
            // Cold gets no limits, only its channel; it shows which source number a condition on
            // an event channel refers to.
            var cold = new RangeCondition(coolant) { Name = "Cold", Id = 2 };
            config.AddCondition(fast);
            config.AddCondition(cold);
            var start = new GatedTrigger
            {
                Name = "Start", Id = 1,
                OnList = new AndExpression { Left = new ConstExpression { Value = fast }, Right = new Negation { Expression = new ConstExpression { Value = cold } } },
            };
            config.AddTrigger(start);
            cyclic.Trigger = start;
            // The event group and the message group share one AlwaysOnTrigger object.
            events.Trigger = new AlwaysOnTrigger { Name = "Always", Id = 2 };
            messages.Trigger = events.Trigger;

            // a CAN send group of the speed, an output switched by the trigger, auto-wake and wake-on-CAN
            var send = new SignalSendGroup { Name = "Send", Trigger = start };
            var entries = new OutputEntries { Output = can2 };
            // The send group sends on CAN 2 over IDs 0x700 to 0x701 and carries the speed at rate
            // 100; the first ID of the range appears as the message's CAN ID.
            entries.Ranges.Add(new NumberRange { Min = 0x700, Max = 0x701 });
            entries.Signals.Add(new SendSignal(speed) { Rate = 100 });
            send.OutEntries.Add(entries);
            config.AddSendGroup(send);
            config.AddOutput(new LoggerOutput(start, output) { Active = true, Name = "Lamp" });
            config.AutoWake = new AutoWake { AutoWakeMode = (AutoWakeModes)1, WakeUpTime = 3600, WeekDayMask = 0x1F, MeasureTime = 600 };
            config.WakeOnCan = new WakeOnCan { CanWakeMask = 1, MinMeasureTime = 60, Trigger = start };

            var logger = new UC3L1273204 { Configuration = config };
            string card = FormatCard();
            // The creator is cast to Rec09Creator to reach GetRec09Overview, which is read after
            // WriteConfiguration has assigned the numbers.
            var creator = (Rec09Creator)LoggerConfigCreatorFactory<IMeasureCreator>.Get(logger);
            creator.WriteConfiguration(card);
            Rec09Overview overview = creator.GetRec09Overview();

            List<IRec09Record> records = ReadStream(card, "MeasurementConfig");
            Assert.IsType<IRec09MasterRecord>(records[0]);
            // There is one CAN interface record per CAN port, in port order, and the Ethernet
            // interface is the single net interface record.
            Assert.Equal(new[] { 1, 2 }, records.OfType<IRec09CanBusIfRecord>().Select(r => r.PortNumber));
            Assert.Single(records.OfType<IRec09NetIfRecord>());

            // groups and channels in the overview's numbers
            var groups = records.OfType<IRec09GroupRecord>().ToDictionary(g => g.Name);
            Assert.Equal(overview.Groups[cyclic], groups["Cyclic"].Number);
            Assert.Equal(overview.Groups[events], groups["Events"].Number);
            // Channel records are keyed by number. The overview keeps cyclic channels in Channels
            // and event channels in EvChannels.
            var channels = records.OfType<IRec09ChannelRecord>().ToDictionary(c => c.Number);
            Assert.Equal(groups["Cyclic"].Number, channels[overview.Channels[speed]].GroupNumber);
            // A channel record's rate interval is its Rate, 10000 for Speed, and 0 for the event
            // channel, which sets no rate.
            Assert.Equal(10000, channels[overview.Channels[speed]].Rate.Interval);
            Assert.Equal(0, channels[overview.EvChannels[coolant]].Rate.Interval);

            // the signals the channels measure
            var signals = records.OfType<IRec09SignalRecord>().ToDictionary(s => s.Number);
            // A channel's SourceNumber is the number of the signal record it measures, and the
            // overview numbers that signal by its source signal object, not by the channel.
            IRec09SignalRecord speedSignal = signals[channels[overview.Channels[speed]].SourceNumber];
            Assert.Equal(overview.Signals[speed.Signal], speedSignal.Number);
            Assert.Equal(256u, speedSignal.Identifier);
            // Source 1 is the port of CAN 1, the interface that sample.dbc is attached to.
            Assert.Equal(1, speedSignal.Source);
            Assert.Equal(IRec09SourceType.Can, speedSignal.SourceType);
            Assert.Equal(IRec09SourceType.J1939, signals[channels[overview.Channels[torque]].SourceNumber].SourceType);

            // the XCP device, its DAQ list and the element of the measured variable
            IRec09XcpEcuRecord ecu = records.OfType<IRec09XcpEcuRecord>().Single();
            Assert.Equal(1u, ecu.MasterOptions);
            Assert.Equal(daqList.Name, records.OfType<IRec09XcpDaqRecord>().Single().Name);
            IRec09XcpElementRecord element = records.OfType<IRec09XcpElementRecord>().Single();
            // The XCP element's SignalAssignment points at the same signal record as the XCP
            // channel, and that record has the XCP source type.
            Assert.Equal(channels[overview.Channels[xcpSpeed]].SourceNumber, element.SignalAssignment);
            Assert.Equal(IRec09SourceType.Xcp, signals[element.SignalAssignment].SourceType);

            // the OBD2 client and the parameter it requests
            Assert.Equal(1, records.OfType<IRec09ObdClientRecord>().Single().Source);
            Assert.Contains(records.OfType<IRec09ObdParameterRecord>(), p => p.SID == 1 && p.PID == 0x0C);
            Assert.Single(signals.Values, s => s.SourceType == IRec09SourceType.Odbii);

            // the trigger terms: fast, cold negated, AND
            var trigger = records.OfType<IRec09TriggerRecord>().Single(t => t.Name == "Start");
            Assert.Equal(overview.Triggers[start], trigger.Number);
            Assert.Equal(groups["Cyclic"].TriggerNumber, trigger.Number);
            // The on list, fast AND NOT cold, is written as three postfix terms: fast, then cold
            // with negation set, then the operator term, whose operand is -1.
            Assert.Equal(3, trigger.OnTermCount);
            trigger.GetOnTerm(0, out int operand, out bool negation, out int operation);
            Assert.Equal((overview.Conditions[fast], false), (operand, negation));
            trigger.GetOnTerm(1, out operand, out negation, out operation);
            Assert.Equal((overview.Conditions[cold], true), (operand, negation));
            trigger.GetOnTerm(2, out operand, out negation, out operation);
            Assert.Equal((-1, false), (operand, negation));
            Assert.True(trigger.MeasurementStart);

            var conditions = records.OfType<IRec09ConditionRecord>().ToDictionary(c => c.Number);
            IRec09ConditionRecord fastRecord = conditions[overview.Conditions[fast]];
            // A condition on a cyclic channel refers to the channel's number, while the next check
            // shows that a condition on an event channel refers to the signal record.
            Assert.Equal(overview.Channels[speed], fastRecord.SourceNumber);
            Assert.Equal(4000, fastRecord.LowerLimit); // raw value of 1000 rpm at 0.25 rpm/bit
            Assert.Equal(64000, fastRecord.UpperLimit);
            // a condition on an event channel takes the signal of the channel
            Assert.Equal(channels[overview.EvChannels[coolant]].SourceNumber, conditions[overview.Conditions[cold]].SourceNumber);

            // the J1939 filter of the message group and the logger's J1939 address on the interface
            Assert.Equal(groups["J1939"].Number, records.OfType<IRec09J1939IdRangeRecord>().Single().AssignementNumber);
            Assert.Equal(2, records.OfType<IRec09J1939CARecord>().Single().Source);

            // the send group, the output and the master's alarm
            IRec09CanSendGroupRecord sendGroup = records.OfType<IRec09CanSendGroupRecord>().Single(g => g.Name == "Send");
            // The send group points at the Start trigger's record. Its message goes to destination
            // 2, which is CAN 2, with the first ID of the range, and the digital output switches
            // on the same trigger.
            Assert.Equal(trigger.Number, sendGroup.Trigger);
            IRec09CanSendMessageRecord message = records.OfType<IRec09CanSendMessageRecord>().Single(m => m.GroupNumber == sendGroup.Number);
            Assert.Equal(0x700, message.CanId);
            Assert.Equal(2, message.Destination);
            Assert.Equal(trigger.Number, records.OfType<IRec09DigOutIfRecord>().Single().TriggerNumber);
            // The master's AlarmMode is expected to be 1, matching the auto-wake configured above
            // with mode 1.
            Assert.Equal(1, ((IRec09MasterRecord)records[0]).AlarmMode);
        }

        [Fact]
        public void ConfigurationWithMoreChannelsThanNumbersFailsWithNumberOfChannelsExceeded()
        {
            var config = NewConfiguration();
            LoggerInterface can1 = AddCan(config, 1);
            DbcStorage dbc = LoadDbc(config, can1, "sample.dbc");
            var group = new ChannelGroup { Name = "All", ShortName = "All" };
            config.AddGroup(group);
            ISignal speed = SourceSignal(dbc, "EngineSpeed");
            // The loop runs 4097 times, i from 0 to 4096 inclusive, and every channel shares one
            // signal.
            for (var i = 0; i <= 4096; i++)
            {
                AddChannel(config, group, new Channel(speed) { Name = "Speed" + i });
            }

            var logger = new UC3L1270401 { Configuration = config };
            IMeasureCreator creator = LoggerConfigCreatorFactory<IMeasureCreator>.Get(logger);

            var error = Assert.Throws<InvalidOperationException>(() => creator.WriteConfiguration(FormatCard()));
            Assert.Equal("The configuration has more channels than the logger supports.", error.Message);
        }

        [Fact]
        public void PredefinedDaqListIsWrittenUpToTheLastElementAChannelMeasures()
        {
            var config = NewConfiguration();
            var ethernet = new LoggerInterface { HWInterface = new Ethernet { Active = true }, InterfaceNumber = 1, Name = "ETH1" };
            config.AddInterface(ethernet);
            var a2l = Assert.IsType<A2LStorage>(SignalSourceFactory.GetStorage(Data("static_xcp.a2l")));
            Assert.True(a2l.Load());
            config.AddSignalSource(a2l);
            ethernet.AddSignalSource(a2l);
            var device = a2l.Devices.OfType<XcpDevice>().Single();
            // The XCP device is bound to the Ethernet interface, the only interface in this
            // configuration.
            device.SeparateInterface = ethernet;
            var list = (XcpDaqList)device.Daq.DaqLists.Single();
            var group = new ChannelGroup { Name = "Gearbox", ShortName = "Gearbox" };
            config.AddGroup(group);
            AddChannel(config, group, new XcpChannel(SourceSignal(a2l, "GearState")) { Name = "Gear", List = list, Raster = list.ActiveRaster });

            var logger = new UC3L1273204 { Configuration = config };
            string card = FormatCard();
            LoggerConfigCreatorFactory<IMeasureCreator>.Get(logger).WriteConfiguration(card);

            List<IRec09Record> records = ReadStream(card, "MeasurementConfig");
            // The A2L's single DAQ list is predefined, and its record says so.
            Assert.True(records.OfType<IRec09XcpDaqRecord>().Single().Predefined);
            // the ECU sends the whole ODT: the unmeasured torque before the gear state is written with it
            Assert.Equal(new[] { "Torque", "GearState" }, records.OfType<IRec09XcpElementRecord>().Select(e => e.Name));
            // Signal names are sorted descending before comparing, which gives Torque then
            // GearState, so the check does not depend on the order of the records.
            Assert.Equal(new[] { "Torque", "GearState" }, records.OfType<IRec09SignalRecord>().Select(s => s.Name).OrderByDescending(n => n));
        }

        /// <summary>Writes a configuration measuring the torque of sample.dbc on CAN 1, with what configure adds.</summary>
        private (List<IRec09Record> Records, Rec09Overview Overview) WriteTorqueConfiguration(Action<RecordingConfiguration, Channel, ChannelGroup> configure)
        {
            // Every caller gets the same base: CAN 1 with sample.dbc and one group "Torque" with
            // one channel on the Torque signal. The configure callback then adds conditions and
            // triggers before writing.
            var config = NewConfiguration();
            LoggerInterface can1 = AddCan(config, 1);
            DbcStorage dbc = LoadDbc(config, can1, "sample.dbc");
            var group = new ChannelGroup { Name = "Torque", ShortName = "Torque" };
            config.AddGroup(group);
            Channel torque = AddChannel(config, group, new Channel(SourceSignal(dbc, "Torque")) { Name = "Torque" });
            configure(config, torque, group);

            var logger = new UC3L1270401 { Configuration = config };
            string card = FormatCard();
            var creator = (Rec09Creator)LoggerConfigCreatorFactory<IMeasureCreator>.Get(logger);
            creator.WriteConfiguration(card);
            // Returns the parsed MeasurementConfig records together with the overview, which maps
            // model objects to their numbers.
            return (ReadStream(card, "MeasurementConfig"), creator.GetRec09Overview());
        }

        [Theory]
        [InlineData("change", 1, -50.0, 50.0)]
        [InlineData("rising", 2, 0.0, 50.0)]
        [InlineData("falling", 2, -50.0, 0.0)]
        [InlineData("asymmetric", 1, -20.0, 50.0)]
        public void ChangeConditionsTakeTheirLimitsInRawValues(string kind, int type, double lower, double upper)
        {
            // Declared outside the lambda so the lambda can assign it and the assertions can
            // afterwards look it up in the overview.
            SignalChangeCondition condition = null;
            var (records, overview) = WriteTorqueConfiguration((config, torque, group) =>
            {
                condition = kind == "change" ? new SignalChangeCondition(torque)
                          : kind == "asymmetric" ? new AsymetricChangeCondition(torque)
                          : new DirectedChangeCondition(torque) { DescendingDirection = kind == "falling" };
                condition.Name = "Change";
                // The raw limits follow from a Delta of 5 at 0.1 per bit, which is 50 raw. A plain
                // change gives -50 to 50, rising gives 0 to 50 and falling gives -50 to 0. The
                // asymmetric condition takes DeltaOpposite 2.0, which is 20 raw, as its lower
                // side, giving -20 to 50. The source type is 1 for change and asymmetric
                // conditions and 2 for directed ones.
                condition.Delta.CurrentValue = 5.0; // Nm, at 0.1 Nm per bit
                if (condition is AsymetricChangeCondition asymmetric)
                {
                    asymmetric.DeltaOpposite.CurrentValue = 2.0;
                }

                config.AddCondition(condition);
                group.Trigger = new StartOnlyTrigger { Name = "Start", OnList = new ConstExpression { Value = condition } };
                config.AddTrigger(group.Trigger);
            });

            IRec09ConditionRecord record = records.OfType<IRec09ConditionRecord>().Single();
            Assert.Equal(overview.Conditions[condition], record.Number);
            Assert.Equal(type, record.SourceType);
            Assert.Equal(lower, record.LowerLimit, 6);
            Assert.Equal(upper, record.UpperLimit, 6);
        }

        // Terms in postfix order: a condition by name, & and | join the two terms before them, 1 is the constant
        // true; ! negates a term.
        [Theory]
        [InlineData("or", "A B |")]
        [InlineData("not-and", "A B !&")]
        [InlineData("always", "1")]
        public void TriggerListsBecomeTermsInPostfixOrder(string kind, string terms)
        {
            // Two range conditions on the same channel, without limits, named A and B so the terms
            // can be spelled by name.
            RangeCondition a = null, b = null;
            ITrigger trigger = null;
            var (records, overview) = WriteTorqueConfiguration((config, torque, group) =>
            {
                a = new RangeCondition(torque) { Name = "A" };
                b = new RangeCondition(torque) { Name = "B" };
                config.AddCondition(a);
                config.AddCondition(b);
                IBoolExpression both = kind == "or"
                    ? new OrExpression { Left = new ConstExpression { Value = a }, Right = new ConstExpression { Value = b } }
                    : new Negation { Expression = new AndExpression { Left = new ConstExpression { Value = a }, Right = new ConstExpression { Value = b } } };
                trigger = kind == "always" ? new AlwaysOnTrigger { Name = "T" } : new StartOnlyTrigger { Name = "T", OnList = both };
                config.AddTrigger(trigger);
                group.Trigger = trigger;
            });

            IRec09TriggerRecord record = records.OfType<IRec09TriggerRecord>().Single();
            Assert.Equal(overview.Triggers[trigger], record.Number);
            // Inverts the overview's condition map into number-to-name, so operands can be turned
            // back into A and B.
            var names = overview.Conditions.ToDictionary(c => c.Value, c => c.Key.Name);
            var written = new List<string>();
            for (var i = 0; i < record.OnTermCount; i++)
            {
                record.GetOnTerm(i, out int operand, out bool negation, out int operation);
                // Operation 0 is a condition operand, 1 is AND, 2 is OR and any other value is the
                // constant. For "not-and" the negation is carried on the AND term, giving "A B
                // !&"; an AlwaysOnTrigger gives the single constant term "1".
                string term = operation == 0 ? names[operand] : operation == 1 ? "&" : operation == 2 ? "|" : "1";
                written.Add((negation ? "!" : string.Empty) + term);
            }

            Assert.Equal(terms, string.Join(" ", written));
        }

        [Fact]
        public void MeasuredGpsSignalAddsModemAndGpsReceiverPolledAsFastAsItsChannel()
        {
            var config = NewConfiguration();
            LoggerInterface can1 = AddCan(config, 1);
            var system = new SystemSignalStorage();
            // The system signal source is loaded from gps_system.xml and is not attached to any
            // interface.
            Assert.True(system.CanHandle(Data("gps_system.xml")));
            Assert.True(system.Load());
            config.AddSignalSource(system);
            var group = new ChannelGroup { Name = "Position", ShortName = "Position" };
            config.AddGroup(group);
            // A rate of 200000 on Latitude sets the GPS poll rate checked below.
            AddChannel(config, group, new Channel(SourceSignal(system, "Latitude")) { Name = "Latitude", Rate = 200000 });

            var logger = new UC3L1270401 { Configuration = config };
            string card = FormatCard();
            LoggerConfigCreatorFactory<IMeasureCreator>.Get(logger).WriteConfiguration(card);

            List<IRec09Record> records = ReadStream(card, "MeasurementConfig");
            IRec09SignalRecord latitude = records.OfType<IRec09SignalRecord>().Single();
            Assert.Equal(IRec09SourceType.System, latitude.SourceType);
            // The signal is a system signal. The modem and GPS receiver records are both added on
            // port 1 because a GPS signal is measured, even though the configuration names
            // neither.
            Assert.Equal(0x62000001u, latitude.Identifier);
            Assert.Equal(1, records.OfType<IRec09ModemIfRecord>().Single().PortNumber);
            IRec09GpsIfRecord gps = records.OfType<IRec09GpsIfRecord>().Single();
            Assert.Equal(1, gps.PortNumber);
            Assert.Equal(200000, gps.PollRate.Interval); // 200 ms instead of the receiver's default 1000 ms
        }
    }
}
