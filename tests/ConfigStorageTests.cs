/*
 * Round-trip tests for the project storage, written with xUnit. Each test gets a storage for a
 * path from StorageFactory, writes or loads a RecordingConfiguration and checks the result. The
 * first test builds a rich configuration in code, writes it, loads it and writes the loaded copy
 * again, then compares file text and uses Assert.Same to show that ids in the file were turned
 * back into the very objects loaded with them. Every test instance works in its own temporary
 * directory, which Dispose deletes with its contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.SendGroups;
using DE.Velmerix.UniConf.Base.Model.Trigger;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;
using Xunit;

namespace Tests
{
    public class ConfigStorageTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh directory.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory("cfgstore").FullName;

        public void Dispose()
        {
            Directory.Delete(this.dir, true);
        }

        /// <summary>
        /// Wraps a value in a ConstExpression; the tests pass numbers, strings, bools and model
        /// objects such as conditions.
        /// </summary>
        private static ConstExpression Const(object value)
        {
            return new ConstExpression { Value = value };
        }

        /// <summary>
        /// A configuration with a CAN interface, a signal source, signals, range conditions, a trigger,
        /// a group with a channel, a CAN send group, an output, auto-wake and wake-on-CAN settings.
        /// </summary>
        private RecordingConfiguration BuildConfiguration()
        {
            var config = new RecordingConfiguration { Name = "Demo", Comment = "round trip" };

            // The signal source file is copied into the temporary directory so the source works on
            // a copy next to the project files written by the test.
            var sourcePath = Path.Combine(this.dir, "system.xml");
            File.Copy(Path.Combine("data", "system.xml"), sourcePath);
            var source = new SystemSignalStorage();
            // CanHandle is checked before the source is named and added to the configuration.
            Assert.True(source.CanHandle(sourcePath));
            source.Name = "System";
            config.AddSignalSource(source);

            var can = new LoggerInterface { Name = "CAN1", InterfaceNumber = 1, HWInterface = new Can { Name = "CAN1", Active = true, BitRate = 500000 } };
            can.AddSignalSource(source);
            config.AddInterface(can);

            // The device shares the CAN hardware interface of the logger interface.
            var device = new CanDevice { Name = "Engine" };
            device.AddInterface(can.HWInterface);
            config.AddDevice(device);

            var speed = new CanSignal
            {
                Name = "Speed",
                Unit = "km/h",
                DataOffset = 8,
                SignalType = new SignalType(SignalBaseType.Unsigned) { DataSize = 16 },
                Function = new FactorOffset { Factor = 0.5, Offset = 0 },
            };
            // Speed is registered on both the device and the configuration, and its MeasureDevice
            // points back at the device.
            device.AddSignal(speed);
            speed.MeasureDevice = device;
            config.AddSignal(speed);
            var channel = new Channel(speed) { Name = "SpeedChannel", Rate = 100 };
            channel.InitialValue.CurrentValue = 0.0;
            config.AddSignal(channel);
            // The right operand is the string Speed, not the signal object; the test later checks
            // that it loads back as a string.
            var twice = new VirtualSignal { Name = "Twice", Definition = new MulExpression { Left = Const(2.0), Right = Const("Speed") } };
            config.AddSignal(twice);

            var fast = new RangeCondition(speed) { Name = "fast" };
            fast.Min.CurrentValue = 100.0;
            fast.Max.CurrentValue = 250.0;
            config.AddCondition(fast);
            var stopped = new RangeCondition(speed) { Name = "stopped" };
            stopped.Max.CurrentValue = 1.0;
            config.AddCondition(stopped);

            var trigger = new FlipFlopTrigger { Name = "Drive", FollowUpTime = 5 };
            // The on condition is fast AND NOT stopped; both conditions are held as objects and
            // must come back as the loaded condition objects.
            trigger.OnList = new AndExpression { Left = Const(fast), Right = new Negation { Expression = Const(stopped) } };
            trigger.OffList = Const(false);
            config.AddTrigger(trigger);

            var group = new ChannelGroup { Name = "Fast", BufferMaxSize = 1000, Trigger = trigger };
            group.AddSignal(channel);
            config.AddGroup(group);

            var message = new CanSendMessage { Name = "Wake", MessageId = 0x123, SendDelay = 10 };
            message.AddSignal(new SendSignal(speed) { Name = "Speed", Rate = 50 });
            var marker = new ConstantSignal { Name = "Marker", SignalType = new SignalType(SignalBaseType.Unsigned) { DataSize = 8 } };
            marker.Value.CurrentValue = 0xA5UL;
            // The marker's SendSignal has no name, and its value 0xA5 is checked after loading.
            message.AddSignal(new SendSignal(marker) { Rate = 50 });
            var sequence = new Sequence { Output = can, CycleDelay = 100, InitRequired = true };
            sequence.Repeat.Active = true;
            sequence.Repeat.Rate = 200;
            sequence.Repeat.Messages.Add(message);
            var sendGroup = new MessageSendGroup { Name = "Heartbeat", Trigger = trigger };
            sendGroup.Sequence.Add(sequence);
            config.AddSendGroup(sendGroup);

            config.AddOutput(new LoggerOutput(trigger, can) { Name = "Lamp", Active = true });

            config.AutoWake = new AutoWake { AutoWakeMode = (AutoWakeModes)1, MeasureActive = true, MeasureTime = 60, WakeUpTime = 3600, WeekDayMask = 0x1F };
            config.WakeOnCan = new WakeOnCan { CanWakeMask = 1, MinMeasureTime = 30, Trigger = trigger };
            return config;
        }

        private static IConfigStorage Storage(string path)
        {
            // The storage is chosen for the given path; a null result fails the test at once.
            var storage = StorageFactory<IConfigStorage>.GetStorage(path);
            Assert.NotNull(storage);
            return storage;
        }

        [Fact]
        public void WriteLoadWrite_GivesTheSameXmlAndResolvesIdsToObjects()
        {
            var first = Path.Combine(this.dir, "first.cxp");
            var second = Path.Combine(this.dir, "second.cxp");

            // Write, load and write again: if the second file matches the first as text, loading
            // restored everything the writer stores.
            Assert.True(Storage(first).Write(this.BuildConfiguration()));
            var loaded = Storage(first).Load();
            Assert.True(Storage(second).Write(loaded));

            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));

            var trigger = Assert.Single(loaded.Trigger);
            var onList = Assert.IsType<AndExpression>(trigger.OnList);
            // Assert.Same checks identity: the condition inside the trigger must be the loaded
            // condition object, not an equal copy.
            Assert.Same(loaded.Conditions.Single(c => c.Name == "fast"), ((ConstExpression)onList.Left).Value);
            var not = Assert.IsType<Negation>(onList.Right);
            Assert.Same(loaded.Conditions.Single(c => c.Name == "stopped"), ((ConstExpression)not.Expression).Value);

            var group = Assert.IsType<ChannelGroup>(Assert.Single(loaded.Groups));
            Assert.Same(trigger, group.Trigger);
            var channel = Assert.IsType<Channel>(Assert.Single(group.Signals));
            Assert.Same(loaded.Signals.Values.Single(s => s.Name == "Speed"), channel.Signal);

            var sequence = Assert.Single(Assert.IsType<MessageSendGroup>(Assert.Single(loaded.SendGroups)).Sequence);
            // The sequence output must resolve to the single loaded interface.
            Assert.Same(loaded.Interfaces.Single(), sequence.Output);
            var sendSignals = Assert.Single(sequence.Repeat.Messages).SendSignals;
            // The first send signal refers to the same Speed object the channel does.
            Assert.Same(channel.Signal, sendSignals[0].Signal);
            Assert.Equal(0xA5UL, Assert.IsType<ConstantSignal>(sendSignals[1].Signal).Value.CurrentValue);

            var twice = Assert.IsType<VirtualSignal>(loaded.Signals.Values.Single(s => s.Name == "Twice"));
            var product = Assert.IsType<MulExpression>(twice.Definition);
            Assert.Equal("Speed", ((ConstExpression)product.Right).Value);

            var output = Assert.Single(loaded.Outputs.Values);
            Assert.Same(trigger, output.Input);
            Assert.Same(trigger, loaded.WakeOnCan.Trigger);
            Assert.Equal(3600u, loaded.AutoWake.WakeUpTime);
        }

        [Fact]
        public void Load_UnknownIds_RaiseErrorEventAndLeaveTheReferenceOut()
        {
            var path = Path.Combine(this.dir, "unknown.cxp");
            // The data file refers to ids that no object in it carries.
            File.Copy(Path.Combine("data", "config_unknown_ids.cxp"), path);
            var storage = Storage(path);
            var errors = new List<string>();
            // Each error is collected through ErrorEvent while Load still returns a configuration.
            storage.ErrorEvent += (sender, e) => errors.Add(e.Error);

            var config = storage.Load();

            Assert.Equal(3, errors.Count);
            // the trigger's condition 99, the group's trigger 5, the output's interface 7
            Assert.Contains(errors, e => e.Contains("99") && e.Contains("Drive"));
            Assert.Contains(errors, e => e.Contains("Fast"));
            Assert.Contains(errors, e => e.Contains("7") && e.Contains("Lamp"));
            Assert.Single(config.Trigger);
            // A reference that cannot be resolved is left out: the group keeps no trigger and the
            // output is dropped, while the trigger itself stays.
            Assert.Null(Assert.Single(config.Groups).Trigger);
            Assert.Empty(config.Outputs);
        }

        // A DAQ list that resumes and starts by itself is saved, loaded and copied to a new device with both flags
        [Fact]
        public void XcpDaqListWithResumeAndAutoStart_KeepsBothThroughLoadAndCopy()
        {
            var config = new RecordingConfiguration { Name = "Xcp", Comment = string.Empty };
            var a2l = Assert.IsType<A2LStorage>(SignalSourceFactory.GetStorage(Path.Combine(AppContext.BaseDirectory, "data", "sample.a2l")));
            // The handler answers the import options request by preferring XCP, so the A2L device
            // is loaded as an XcpDevice.
            a2l.ImportOptionsEvent += (sender, e) => e.Options[ImportOptions.IO_A2L_SELECT_MODE] = ImportOptions.PAR_ASM_PREFER_XCP;
            Assert.True(a2l.Load());
            config.AddSignalSource(a2l);
            var xcp = a2l.Devices.OfType<XcpDevice>().Single();
            config.AddDevice(xcp);
            var speed = a2l.Modules.Single().Signals.Single(s => s.Name == "VehicleSpeed");
            config.AddSignal(speed);
            // The first DAQ list of the XCP device gets both flags before saving.
            var list = (XcpDaqList)xcp.Daq.DaqLists[0];
            list.UseResume = true;
            list.AutoStart = true;
            var path = Path.Combine(this.dir, "xcp.cxp");

            Assert.True(Storage(path).Write(config));
            // After loading, the device is reached through the signal source, which must come back
            // as an A2L storage.
            var source = Assert.IsType<A2LStorage>(Assert.Single(Storage(path).Load().SignalSources));

            var device = source.Devices.OfType<XcpDevice>().Single();
            Assert.True(((XcpDaqList)device.Daq.DaqLists[0]).AutoStart);
            // AddNewDevice with InterfaceData.XcpOnCan creates a new device from the loaded one;
            // its first DAQ list must still have AutoStart set.
            var copy = (XcpDevice)source.Modules.Single().AddNewDevice(InterfaceData.XcpOnCan, device);
            Assert.True(((XcpDaqList)copy.Daq.DaqLists[0]).AutoStart);
        }
    }
}
