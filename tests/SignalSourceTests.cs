/*
 * Loads signal database files through the signal sources: DBC in two variants, AUTOSAR ARXML and a
 * system signal XML. It checks the devices, messages, buses and signals they produce, which files
 * each source refuses and which source the factory picks. A source is created with its non-public
 * parameterless constructor and must accept the path in CanHandle. Load must then return true
 * before Devices, MeasBusses and the signals are inspected. One test writes a DBC from send groups
 * with CanSendDbc and loads it back with DbcStorage.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals;
using DE.Velmerix.UniConf.Base.Model.SendGroups;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;
using Xunit;

namespace Tests
{
    public class SignalSourceTests
    {
        private static string Data(string name)
        {
            // Test files are expected in a "data" folder beside the test assembly, so they must be
            // copied to the build output.
            return Path.Combine(AppContext.BaseDirectory, "data", name);
        }

        // The way SignalSourceFactory makes a source: the parameterless constructor, then CanHandle.
        private static ISignalSource Open(Type type, string path)
        {
            // The second argument lets Activator use a non-public constructor. Asserting CanHandle
            // here makes a refused file fail the test before Load is called.
            var source = (ISignalSource)Activator.CreateInstance(type, true);
            Assert.True(source.CanHandle(path));
            return source;
        }

        private static T Signal<T>(IMeasureDevice device, string name) where T : ISignal
        {
            // Single throws if a device has no signal of that type and name, or more than one, so
            // each name used here must be unique per device.
            return device.Signals.OfType<T>().Single(s => s.Name == name);
        }

        private static FactorOffset Factors(ISignal signal)
        {
            // Fails the test unless the signal's function is a factor-offset conversion, and
            // returns it typed for the Factor and Offset checks.
            return Assert.IsType<FactorOffset>(signal.Function);
        }

        [Theory]
        [InlineData(typeof(DbcStorage))]
        [InlineData(typeof(DbcStorageExtended))]
        public void Load_Dbc_GivesDevicesMessagesAndSignals(Type type)
        {
            // Both DBC sources must pass the same checks on the same file.
            var source = Open(type, Data("sample.dbc"));

            Assert.True(source.Load());

            // The devices come out in this asserted order, so index 0 is Engine and index 1 is
            // Gateway below.
            Assert.Equal(new[] { "Engine", "Gateway" }, source.Devices.Select(d => d.Name));
            IMeasureDevice engine = source.Devices[0];
            IMeasureDevice gateway = source.Devices[1];
            Assert.All(source.Devices, d => Assert.IsType<CanDevice>(d));

            var engineData = engine.Series.OfType<CanMessage>().Single(m => m.Name == "EngineData");
            Assert.Equal(256u, engineData.MessageId);
            Assert.Equal("Engine values, sent every 10 ms", engineData.Comment);
            Assert.False(engineData.IsCanFd);

            // Motorola: the DBC start bit 7 (MSB) becomes data offset 0; Intel keeps its start bit.
            var speed = Signal<CanSignal>(engine, "EngineSpeed");
            Assert.True(speed.IsMotorola);
            Assert.Equal(0u, speed.DataOffset);
            Assert.Equal(0.25, Factors(speed).Factor);
            Assert.Equal("rpm", speed.Unit);
            // The comment may come back with CR LF, so it is normalized first; the assert checks
            // that the comment keeps its line break.
            Assert.Equal("Engine speed,\nMotorola byte order", speed.Comment.Replace("\r\n", "\n"));
            var coolant = Signal<CanSignal>(engine, "CoolantTemp");
            Assert.False(coolant.IsMotorola);
            Assert.Equal(16u, coolant.DataOffset);
            // The -40 is the conversion offset, while DataOffset 16 is the Intel start bit kept as
            // is.
            Assert.Equal(-40.0, Factors(coolant).Offset);
            Assert.Equal("degC", coolant.Unit);
            Assert.Equal(SignalBaseType.Signed, Signal<CanSignal>(engine, "Torque").SignalType.BaseType);

            // Extended identifier (bit 31 set), multiplexor and multiplexed signals, a float signal.
            var status = Assert.Single(gateway.Series.OfType<CanMessage>());
            Assert.Equal(0x98FF1020u, status.MessageId);
            Assert.True(status.IsExtended);
            Assert.True(Signal<CanSignal>(gateway, "Mode").IsMultiplexor);
            var voltage = Signal<CanSignal>(gateway, "Voltage");
            var current = Signal<CanSignal>(gateway, "Current");
            Assert.True(voltage.IsMultiplexed && current.IsMultiplexed);
            // Voltage is selected by multiplexor value 0 and Current by value 1.
            Assert.Equal(0u, voltage.MultiplexerValue);
            Assert.Equal(1u, current.MultiplexerValue);
            Assert.Equal(0.001, Factors(voltage).Factor);
            Assert.Equal(SignalBaseType.Float, Signal<CanSignal>(gateway, "Ratio").SignalType.BaseType);

            // CAN FD frame of 16 bytes with bit rate switch and a 64 bit double beyond byte 8.
            var fd = engine.Series.OfType<CanMessage>().Single(m => m.Name == "FdStatus");
            Assert.Equal(512u, fd.MessageId);
            Assert.True(fd.IsCanFd);
            Assert.True(fd.BitrateSwitch);
            var position = Signal<CanSignal>(engine, "Position");
            // Offset 64 is bit 0 of byte 8, past the end of a classic 8 byte frame.
            Assert.Equal(64u, position.DataOffset);
            Assert.Equal(SignalBaseType.Double, position.SignalType.BaseType);
            Assert.Equal("mm", position.Unit);
        }

        // ProtocolType "J1939": by default (no handler for the decision) the messages become parameter groups;
        // the import option PAR_DSM_NO_J1939 keeps them plain CAN messages.
        [Theory]
        [InlineData(typeof(DbcStorage), null, true)]
        [InlineData(typeof(DbcStorageExtended), null, true)]
        [InlineData(typeof(DbcStorage), ImportOptions.PAR_DSM_NO_J1939, false)]
        [InlineData(typeof(DbcStorageExtended), ImportOptions.PAR_DSM_NO_J1939, false)]
        public void Load_J1939Dbc_GivesParameterGroups(Type type, string option, bool j1939)
        {
            var source = Open(type, Data("j1939.dbc"));
            // With no option, no handler is attached at all, which is the default case. With an
            // option, the handler stores it under IO_DBC_SELECT_MODE when the source asks for
            // import options.
            if (option != null)
            {
                source.ImportOptionsEvent += (sender, e) => e.Options[ImportOptions.IO_DBC_SELECT_MODE] = option;
            }

            Assert.True(source.Load());

            Assert.Equal(new[] { "Engine", "Transmission" }, source.Devices.Select(d => d.Name));
            // Sorting by id makes the comparison independent of the order of the series.
            var groups = source.Devices[0].Series.OfType<CanMessage>().OrderBy(m => m.MessageId).ToList();
            // Both identifiers have bit 31 set, marking them as extended.
            Assert.Equal(new[] { 0x8CF00400u, 0x98FEEE00u }, groups.Select(g => g.MessageId));
            // The messages become parameter groups and the signals parameters only when j1939 is
            // true; otherwise all stay plain CAN messages and signals.
            Assert.All(groups, g => Assert.Equal(j1939, g is ParameterGroup));
            Assert.All(source.Devices.SelectMany(d => d.Signals), s => Assert.Equal(j1939, s is Parameter));
            if (j1939)
            {
                Assert.Equal(8u, ((ParameterGroup)groups[0]).Length);
                // 0xF004 is the PGN field of 0x0CF00400, the first identifier without bit 31:
                // shifted right by 8 it gives 0x0CF004, whose low 18 bits are 0xF004.
                Assert.Equal(0xF004u, ((ParameterGroup)groups[0]).Pgn);
            }
            // The factor reads the same in both modes, so the choice changes only the types.
            Assert.Equal(0.125, Factors(Signal<CanSignal>(source.Devices[0], "EngineSpeed")).Factor);
        }

        // A database of type "J1939PGN" names the PGN as message id; priority, data page and source are attributes.
        [Fact]
        public void Load_J1939DbcWithPgnAttributes_PutsTheDataPageIntoTheIdentifier()
        {
            var source = Open(typeof(DbcStorage), Data("j1939_pgn.dbc"));

            Assert.True(source.Load());

            var groups = source.Devices[0].Series.OfType<ParameterGroup>().OrderBy(m => m.MessageId);
            // The second identifier's top byte is 0x99 rather than 0x98: bit 24, the data page
            // bit, is set from the attribute.
            Assert.Equal(new[] { 0x98F00400u, 0x99FEEE00u }, groups.Select(g => g.MessageId));
        }

        // Signal sources refuse files of another kind (and a DBC with a syntax error).
        [Theory]
        [InlineData(typeof(DbcStorage), "no_database.txt")]
        [InlineData(typeof(DbcStorage), "broken.dbc")]
        [InlineData(typeof(DbcStorageExtended), "no_database.txt")]
        [InlineData(typeof(DbcStorageExtended), "broken.dbc")]
        [InlineData(typeof(AutosarStorage), "no_database.txt")]
        [InlineData(typeof(AutosarStorage), "system.xml")]
        [InlineData(typeof(SystemSignalStorage), "sample.arxml")]
        [InlineData(typeof(SystemSignalStorage), "sample.dbc")]
        public void CanHandle_FileOfAnotherKind_IsRefused(Type type, string name)
        {
            // Created without Open, because Open asserts that the file is accepted.
            var source = (ISignalSource)Activator.CreateInstance(type, true);

            // CanHandle returns false rather than throwing for these files, including a DBC that
            // fails to parse.
            Assert.False(source.CanHandle(Data(name)));
        }

        // SignalSourceFactory finds the source of a file through the library's registration; none for other files
        // and none for an ARXML file with a number that does not parse or a reference that names no element.
        [Theory]
        [InlineData("sample.dbc", typeof(DbcStorage))]
        [InlineData("sample.arxml", typeof(AutosarStorage))]
        [InlineData("no_database.txt", null)]
        [InlineData("bad_number.arxml", null)]
        [InlineData("dangling_ref.arxml", null)]
        public void GetStorage_File_GivesTheSourceThatHandlesIt(string name, Type expected)
        {
            // A null result means that no registered source accepted the file.
            ISignalSource source = SignalSourceFactory.GetStorage(Data(name));

            // For the null cases, source?.GetType() is null, so the assert passes only when no
            // source was returned.
            Assert.Equal(expected, source?.GetType());
        }

        // AbstractSignalSource.CanHandle keeps a space in an absolute and in a relative path.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CanHandle_PathWithSpace_FindsTheFile(bool absolute)
        {
            // Spaces in both the folder and the file name give a path with spaces, and the random
            // suffix keeps runs apart.
            string dir = Path.Combine(Path.GetTempPath(), "signal source " + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "sample data.dbc");
                File.Copy(Data("sample.dbc"), file);
                // The relative form is taken against the current directory, which CanHandle must
                // resolve back to the same file.
                string path = absolute ? file : Path.GetRelativePath(Directory.GetCurrentDirectory(), file);

                var source = Open(typeof(DbcStorage), path);

                // SourcePath is a URI string; LocalPath turns escaped spaces back, and the result
                // must equal the absolute file path in both cases.
                Assert.Equal(file, new Uri(source.SourcePath).LocalPath);
                Assert.True(source.Load());
            }
            finally
            {
                // Runs even when an assert fails, so the copied file does not remain.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Write_SendGroups_GivesADbcThatDbcStorageLoads()
        {
            var seq = new MessageSequence { Active = true };
            var status = new CanSendMessage { MessageId = 0x123, Name = "Status", Comment = "Sent by the logger" };
            status.AddSignal(new SendSignal(new CanSignal
                {
                    Name = "Level", Unit = "V", Function = new FactorOffset { Factor = 0.5, Offset = 0 },
                    SignalType = new SignalType(SignalBaseType.Unsigned) { DataSize = 8 }
                }) { Name = "Level" });
            status.AddSignal(new SendSignal(new CanSignal
                {
                    Name = "Temp", Unit = "degC", Function = new FactorOffset { Factor = 0.1, Offset = -5 },
                    SignalType = new SignalType(SignalBaseType.Signed) { DataSize = 16 }
                }) { Name = "Temp" });
            // The FD message sets both CAN FD and bit rate switch, and the loaded DBC must keep
            // both flags.
            var fd = new CanSendMessage { MessageId = 0x200, Name = "Bulk", IsCanFd = true, BitrateSwitch = true };
            fd.AddSignal(new SendSignal(new CanSignal
                {
                    Name = "Block", SignalType = new SignalType(SignalBaseType.Unsigned) { DataSize = 64 }
                }) { Name = "Block" });
            fd.AddSignal(new SendSignal(new CanSignal
                {
                    Name = "Tail", SignalType = new SignalType(SignalBaseType.Unsigned) { DataSize = 32 }
                }) { Name = "Tail" });
            seq.Messages.Add(status);
            seq.Messages.Add(fd);
            // The message 0x300 of this inactive sequence must not appear in the written file, as
            // the id list after loading checks.
            var inactive = new MessageSequence { Active = false };
            inactive.Messages.Add(new CanSendMessage { MessageId = 0x300, Name = "Unused" });
            string file = Path.Combine(Path.GetTempPath(), "sendgroups-" + Guid.NewGuid().ToString("N") + ".dbc");
            try
            {
                CanSendDbc.Write(file, new Collection<MessageSequence> { seq, inactive });

                var source = Open(typeof(DbcStorage), file);
                Assert.True(source.Load());

                var device = Assert.Single(source.Devices);
                // All written messages end up under one device named "UniCAN".
                Assert.Equal("UniCAN", device.Name);
                var messages = device.Series.OfType<CanMessage>().OrderBy(m => m.MessageId).ToList();
                Assert.Equal(new[] { 0x123u, 0x200u }, messages.Select(m => m.MessageId));
                Assert.Equal("Sent by the logger", messages[0].Comment);
                Assert.True(messages[1].IsCanFd);
                Assert.True(messages[1].BitrateSwitch);
                var level = Signal<CanSignal>(device, "Level");
                var temp = Signal<CanSignal>(device, "Temp");
                // Signals are laid out in the order they were added. Level takes bits 0 to 7, so
                // Temp starts at bit 8; in the FD message, Block takes bits 0 to 63 and Tail
                // starts at 64.
                Assert.Equal(0u, level.DataOffset);
                Assert.Equal(8u, temp.DataOffset);
                Assert.Equal(0.5, Factors(level).Factor);
                Assert.Equal(-5.0, Factors(temp).Offset);
                Assert.Equal("degC", temp.Unit);
                // The signed base type of Temp survives the write and the reload.
                Assert.Equal(SignalBaseType.Signed, temp.SignalType.BaseType);
                Assert.Equal(64u, Signal<CanSignal>(device, "Tail").DataOffset);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Load_SystemSignalFile_GivesSystemAndCanDevices()
        {
            var source = Open(typeof(SystemSignalStorage), Data("system.xml"));

            Assert.True(source.Load());

            // One file yields the logger as a SystemDevice first and a CAN device second.
            var logger = Assert.IsType<SystemDevice>(source.Devices[0]);
            Assert.Equal("UniCAN", logger.Name);
            var supply = Assert.Single(logger.Series.OfType<SystemMessage>());
            Assert.Equal(0x60000001u, supply.SystemId);
            var voltage = Signal<SystemSignal>(logger, "Voltage");
            Assert.Equal(0.01, Factors(voltage).Factor);
            Assert.Equal("V", voltage.Unit);
            // DataSize counts bits, as in the send signals built elsewhere.
            Assert.Equal(16u, voltage.SignalType.DataSize);

            var sensor = Assert.IsType<CanDevice>(source.Devices[1]);
            Assert.Equal(291u, Assert.Single(sensor.Series.OfType<CanMessage>()).MessageId);
            var temperature = Signal<CanSignal>(sensor, "Temperature");
            Assert.Equal(8u, temperature.DataOffset);
            Assert.True(temperature.IsMotorola);
            Assert.Equal(-40.0, Factors(temperature).Offset);
            Assert.Equal(SignalBaseType.Signed, temperature.SignalType.BaseType);
        }

        [Fact]
        public void Load_SystemSignalNamingAnUnknownFunction_Throws()
        {
            var source = Open(typeof(SystemSignalStorage), Data("system_unknown_function.xml"));

            // An unknown function name makes Load throw InvalidOperationException rather than
            // return false.
            Assert.Throws<InvalidOperationException>(() => source.Load());
        }

        [Fact]
        public void Load_ArxmlWithCanCluster_GivesCanBusDevicesFramesAndSignals()
        {
            var source = Open(typeof(AutosarStorage), Data("sample.arxml"));

            Assert.True(source.Load());

            // The file holds one CAN cluster, read as a CAN FD bus with 500000 as nominal and
            // 2000000 as data bit rate.
            var bus = Assert.IsType<MeasBusCan>(Assert.Single(source.MeasBusses));
            Assert.Equal("Body_CAN", bus.Name);
            Assert.Equal(500000, bus.Bitrate);
            Assert.Equal(2000000, bus.BitrateFD);
            Assert.True(bus.IsCanFD);
            Assert.Equal(new[] { "Gateway", "Door" }, source.Devices.Select(d => d.Name));
            // Each ECU becomes a CAN PDU device.
            Assert.All(source.Devices, d => Assert.IsType<PduDeviceCan>(d));

            // A frame with one plain PDU: its signals lie in the frame.
            IMeasureDevice gateway = source.Devices[0];
            var engineData = Assert.IsType<DE.Velmerix.UniConf.Base.Model.Protocols.Autosar.CanFrame>(Assert.Single(gateway.Series));
            Assert.Equal(256u, engineData.MessageId);
            Assert.True(engineData.IsCanFd);
            var speed = Signal<CanSignal>(gateway, "EngineSpeed");
            Assert.Equal(ByteOrder.MsbFirst, speed.ByteOrder);
            Assert.Equal(0u, speed.DataOffset);
            Assert.Equal(0.25, Factors(speed).Factor);
            Assert.Equal("Engine speed", speed.Comment);
            var gear = Signal<CanSignal>(gateway, "GearState");
            Assert.Equal(ByteOrder.LsbFirst, gear.ByteOrder);
            Assert.Equal(16u, gear.DataOffset);
            Assert.Equal(new[] { "P", "R", "N", "D" }, gear.TextTable.Items.Select(i => i.Text));
            // 5 is not the position of "D" in Items, so QueryText looks the text up by value, not
            // by index.
            Assert.Equal("D", gear.TextTable.QueryText(5));

            // A frame with a multiplexed PDU: a nested PDU with the selector and the multiplexed signals.
            IMeasureDevice door = source.Devices[1];
            // The door device's series holds the PDU, not the frame. The frame is reached through
            // ContainedBy, and its ContainedPdus must hold that very PDU instance.
            var pdu = Assert.IsType<ContainerPdu>(Assert.Single(door.Series));
            var doorFrame = Assert.IsType<DE.Velmerix.UniConf.Base.Model.Protocols.Autosar.CanFrame>(pdu.ContainedBy);
            Assert.Equal("DoorStatus", doorFrame.Name);
            Assert.Equal(0x98FF0010u, doorFrame.MessageId);
            Assert.Same(pdu, Assert.Single(doorFrame.ContainedPdus));
            Assert.Equal("DoorStatus_PDU", pdu.Name);
            Assert.Equal(ePduHeaderType.NoHeader, pdu.HeaderType);
            // HasArPdus must be true for a file with such a PDU.
            Assert.True(source.HasArPdus);
            Assert.True(Signal<PduSignal>(door, "DoorStatus_PDU_Selector").IsMultiplexor);
            var front = Signal<PduSignal>(door, "WindowFront");
            var rear = Signal<PduSignal>(door, "WindowRear");
            Assert.True(front.IsMultiplexed && rear.IsMultiplexed);
            // WindowFront's selection is the range 1 to 1, a single value, while WindowRear's is
            // given as the value 2.
            Assert.Equal(Tuple.Create(1L, 1L), Assert.Single(front.MultiplexorRanges));
            Assert.Equal(2u, rear.MultiplexerValue);
            Assert.Equal(0.5, Factors(rear).Factor);
        }

        [Fact]
        public void Load_ArxmlWithEthernetCluster_GivesEthernetBusAndFrameEndpoints()
        {
            var source = Open(typeof(AutosarStorage), Data("ethernet.arxml"));

            Assert.True(source.Load());

            Assert.Equal("Backbone_ETH", Assert.IsType<MeasBusEthernet>(Assert.Single(source.MeasBusses)).Name);
            var gateway = Assert.IsType<PduDeviceEthernet>(Assert.Single(source.Devices));
            // Here the device's series holds a SignalPdu whose containing frame is an Ethernet
            // frame with sending and receiving endpoints.
            var pdu = Assert.IsType<SignalPdu>(Assert.Single(gateway.Series));
            var frame = Assert.IsType<DE.Velmerix.UniConf.Base.Model.Protocols.Autosar.EthernetFrame>(pdu.ContainedBy);
            var origin = Assert.Single(frame.OrigEndpts);
            Assert.Equal("192.168.0.10", origin.IpAddr);
            Assert.Equal(30501u, origin.Port);
            Assert.Equal(EIpProtocol.Udp, origin.IpProtocol);
            // An endpoint's ToString gives the address, a colon, the port, then the protocol after
            // a space.
            Assert.Equal("239.0.0.1:30502 UDP", Assert.Single(frame.TargEndpts).ToString());
            Assert.Same(pdu, Assert.Single(frame.ContainedPdus));
            // The PDU is sent with a long header whose id is 0x1001.
            Assert.Equal(ePduHeaderType.LongHeader, pdu.HeaderType);
            Assert.Equal(0x1001u, pdu.HeaderId);
            var speed = Signal<PduSignal>(gateway, "VehicleSpeed");
            Assert.Equal(0.01, Factors(speed).Factor);
            Assert.Equal(-0.1, Factors(speed).Offset);
        }
    }
}
