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
            return Path.Combine(AppContext.BaseDirectory, "data", name);
        }

        // The way SignalSourceFactory makes a source: the parameterless constructor, then CanHandle.
        private static ISignalSource Open(Type type, string path)
        {
            var source = (ISignalSource)Activator.CreateInstance(type, true);
            Assert.True(source.CanHandle(path));
            return source;
        }

        private static T Signal<T>(IMeasureDevice device, string name) where T : ISignal
        {
            return device.Signals.OfType<T>().Single(s => s.Name == name);
        }

        private static FactorOffset Factors(ISignal signal)
        {
            return Assert.IsType<FactorOffset>(signal.Function);
        }

        // Signal sources refuse files of another kind (and a DBC with a syntax error).
        [Theory]
        [InlineData(typeof(AutosarStorage), "no_database.txt")]
        [InlineData(typeof(AutosarStorage), "sample.dbc")]
        [InlineData(typeof(AutosarStorage), "system.xml")]
        public void CanHandle_FileOfAnotherKind_IsRefused(Type type, string name)
        {
            var source = (ISignalSource)Activator.CreateInstance(type, true);

            Assert.False(source.CanHandle(Data(name)));
        }

        // SignalSourceFactory finds the source of a file through the library's registration; none for other files.
        [Theory]
        [InlineData("sample.arxml", typeof(AutosarStorage))]
        [InlineData("no_database.txt", null)]
        public void GetStorage_File_GivesTheSourceThatHandlesIt(string name, Type expected)
        {
            ISignalSource source = SignalSourceFactory.GetStorage(Data(name));

            Assert.Equal(expected, source?.GetType());
        }

        [Fact]
        public void Load_ArxmlWithCanCluster_GivesCanBusDevicesFramesAndSignals()
        {
            var source = Open(typeof(AutosarStorage), Data("sample.arxml"));

            Assert.True(source.Load());

            var bus = Assert.IsType<MeasBusCan>(Assert.Single(source.MeasBusses));
            Assert.Equal("Body_CAN", bus.Name);
            Assert.Equal(500000, bus.Bitrate);
            Assert.Equal(2000000, bus.BitrateFD);
            Assert.True(bus.IsCanFD);
            Assert.Equal(new[] { "Gateway", "Door" }, source.Devices.Select(d => d.Name));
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
            Assert.Equal("D", gear.TextTable.QueryText(5));

            // A frame with a multiplexed PDU: a nested PDU with the selector and the multiplexed signals.
            IMeasureDevice door = source.Devices[1];
            var pdu = Assert.IsType<ContainerPdu>(Assert.Single(door.Series));
            var doorFrame = Assert.IsType<DE.Velmerix.UniConf.Base.Model.Protocols.Autosar.CanFrame>(pdu.ContainedBy);
            Assert.Equal("DoorStatus", doorFrame.Name);
            Assert.Equal(0x98FF0010u, doorFrame.MessageId);
            Assert.Same(pdu, Assert.Single(doorFrame.ContainedPdus));
            Assert.Equal("DoorStatus_PDU", pdu.Name);
            Assert.Equal(ePduHeaderType.NoHeader, pdu.HeaderType);
            Assert.True(source.HasArPdus);
            Assert.True(Signal<PduSignal>(door, "DoorStatus_PDU_Selector").IsMultiplexor);
            var front = Signal<PduSignal>(door, "WindowFront");
            var rear = Signal<PduSignal>(door, "WindowRear");
            Assert.True(front.IsMultiplexed && rear.IsMultiplexed);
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
            var pdu = Assert.IsType<SignalPdu>(Assert.Single(gateway.Series));
            var frame = Assert.IsType<DE.Velmerix.UniConf.Base.Model.Protocols.Autosar.EthernetFrame>(pdu.ContainedBy);
            var origin = Assert.Single(frame.OrigEndpts);
            Assert.Equal("192.168.0.10", origin.IpAddr);
            Assert.Equal(30501u, origin.Port);
            Assert.Equal(EIpProtocol.Udp, origin.IpProtocol);
            Assert.Equal("239.0.0.1:30502 UDP", Assert.Single(frame.TargEndpts).ToString());
            Assert.Same(pdu, Assert.Single(frame.ContainedPdus));
            Assert.Equal(ePduHeaderType.LongHeader, pdu.HeaderType);
            Assert.Equal(0x1001u, pdu.HeaderId);
            var speed = Signal<PduSignal>(gateway, "VehicleSpeed");
            Assert.Equal(0.01, Factors(speed).Factor);
            Assert.Equal(-0.1, Factors(speed).Offset);
        }
    }
}
