using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;
using Xunit;
using ErrorEventArgs = DE.Velmerix.UniConf.Base.Storage.Events.ErrorEventArgs;

namespace Tests
{
    // A2LStorage reads through the A2LParser singleton: same collection as the parser tests.
    [Collection("A2LParser")]
    public class A2lStorageTests
    {
        private static string Data(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "data", name);
        }

        private static A2LStorage Open(string name)
        {
            return Assert.IsType<A2LStorage>(SignalSourceFactory.GetStorage(Data(name)));
        }

        // sample.a2l offers ASAP1B_CCP and XCPplus on CAN: the option, or the decision when it asks, picks one.
        [Theory]
        [InlineData(ImportOptions.PAR_ASM_PREFER_CCP, true, typeof(CcpDevice))]
        [InlineData(ImportOptions.PAR_ASM_PREFER_XCP, true, typeof(XcpDevice))]
        [InlineData(ImportOptions.PAR_ASM_ALWAYS_ASK, false, typeof(CcpDevice))]
        public void Load_SampleWithCcpAndXcp_GivesTheChosenDevice(string option, bool decided, Type deviceType)
        {
            A2LStorage storage = Open("sample.a2l");
            var decisions = new List<bool>();
            storage.ImportOptionsEvent += (sender, e) => e.Options[ImportOptions.IO_A2L_SELECT_MODE] = option;
            storage.DecisionEvent += (sender, e) =>
            {
                decisions.Add(e.Decided);
                if (!e.Decided)
                {
                    e.Choice = e.Options.Single(o => o.Contains("CCP"));
                }
            };

            Assert.True(storage.Load());

            Assert.Equal(new[] { decided }, decisions);
            Module module = Assert.Single(storage.Modules);
            Assert.Equal("EngineEcu", module.Name);
            Assert.Equal(6, module.Signals.Count);
            Type variableType = deviceType == typeof(CcpDevice) ? typeof(CcpVariable) : typeof(XcpVariable);
            Assert.All(module.Signals, s => Assert.IsType(variableType, s));

            Measurement speed = module.Signals.OfType<Measurement>().Single(s => s.Name == "VehicleSpeed");
            Assert.Equal(0x1002u, speed.Address);
            Assert.Equal((byte)1, speed.ElementSize);
            Assert.Equal("km/h", speed.Unit);
            FactorOffset linear = Assert.IsType<FactorOffset>(speed.Function);
            Assert.Equal(0.5, linear.Factor);
            Assert.Equal(-10.0, linear.Offset);
            Measurement temp = module.Signals.OfType<Measurement>().Single(s => s.Name == "CoolantTemp");
            Assert.IsType<CommonFunction>(temp.Function);
            Measurement rpm = module.Signals.OfType<Measurement>().Single(s => s.Name == "EngineSpeed");
            Assert.Equal(4.0, Assert.IsType<FactorOffset>(rpm.Function).Factor);

            ProtocolDevice device = Assert.IsAssignableFrom<ProtocolDevice>(Assert.Single(storage.Devices));
            Assert.IsType(deviceType, device);
            Assert.Same(module, device.Module);
            Assert.Same(device, Assert.Single(module.Devices));
            CanLayer can = Assert.IsAssignableFrom<CanLayer>(device.Transport);
            Assert.Equal(0x7E0u, can.MasterId);
            Assert.Equal(0x7E1u, can.SlaveId);
            Assert.Equal(500000u, can.Baudrate);
            Assert.NotNull(device.Daq.Source);
            if (device is CcpDevice)
            {
                CcpRaster raster = Assert.IsType<CcpRaster>(Assert.Single(device.Daq.Rasters));
                Assert.Equal(10u, raster.Cycle);
                Assert.Equal(3u, raster.Unit);
                CcpDaqList list = Assert.IsType<CcpDaqList>(Assert.Single(device.Daq.DaqLists));
                Assert.Same(raster, list.ActiveRaster);
                Assert.Equal(0x7F1u, Assert.IsType<DaqListCanSettings>(list.Transport).CanId);
                Assert.Equal("10ms", list.Source.Name);
            }
            else
            {
                Assert.Equal(0x100u, Assert.IsType<XcpOnCan>(can).BroadcastId);
                Assert.Equal(new[] { "10ms", "100ms" }, device.Daq.Rasters.Select(r => r.Name));
                Assert.Equal(new uint[] { 10, 100 }, device.Daq.Rasters.Select(r => r.Cycle));
                // dynamic DAQ: one list per event channel
                Assert.Equal(device.Daq.Rasters, device.Daq.DaqLists.Select(l => l.ActiveRaster));
            }
        }

        [Fact]
        public void CanHandle_FileThatIsNoA2l_IsRefused()
        {
            A2LStorage storage = Open("sample.a2l");

            Assert.False(storage.CanHandle(Data("sample.dbc")));
            Assert.Throws<InvalidOperationException>(() => storage.Load());
        }

        // Static DAQ: the predefined ODT's entries find their measurements; XCP on UDP gives an Ethernet device.
        [Fact]
        public void Load_StaticXcpOnUdp_GivesPredefinedOdtAndEthernet()
        {
            A2LStorage storage = Open("static_xcp.a2l");

            Assert.True(storage.Load());

            Module module = Assert.Single(storage.Modules);
            XcpDevice device = Assert.IsType<XcpDevice>(Assert.Single(storage.Devices));
            XcpOnEthernet ethernet = Assert.IsType<XcpOnEthernet>(device.Transport);
            Assert.Equal("127.0.0.1", ethernet.Host);
            Assert.Equal(5555u, ethernet.Port);
            Assert.False(ethernet.Tcp);
            XcpDaqList list = Assert.IsType<XcpDaqList>(Assert.Single(device.Daq.DaqLists));
            Assert.True(list.Predefined);
            Assert.True(list.FixedEvent);
            Assert.Same(Assert.Single(device.Daq.Rasters), list.ActiveRaster);
            Assert.Equal(new[] { "Torque", "GearState" }, list.Elements.Select(m => m.Name));
            Assert.All(list.Elements, m => Assert.True(((XcpVariable)m).Predefined));

            XcpVariable gear = module.Signals.OfType<XcpVariable>().Single(s => s.Name == "GearState");
            Assert.Equal(4u, gear.DataOffset);
            Assert.Equal(3u, gear.SignalType.DataSize);
        }

        // Parse errors and the storage's own findings (here: XCP without PROTOCOL_LAYER) reach ErrorEvent.
        [Fact]
        public void Load_BadFile_ReportsErrorsThroughErrorEvent()
        {
            A2LStorage storage = Open("bad.a2l");
            var errors = new List<ErrorEventArgs>();
            storage.ErrorEvent += (sender, e) => errors.Add(e);

            Assert.False(storage.Load());

            Assert.Contains(errors, e => e.Line == 13 && e.Error.Contains("0x7G1") && e.File.EndsWith("bad.a2l"));
            Assert.Contains(errors, e => e.Error.Contains("ProtocolLayer"));
            Module module = Assert.Single(storage.Modules);
            Assert.Contains(module.Signals, s => s.Name == "GoodOne");
            Assert.Empty(storage.Devices);
        }

        // A configuration that names the A2L file as its signal source loads it again through XmlConfigStorage.
        [Fact]
        public void Configuration_WithA2lSource_LoadsItThroughXmlConfigStorage()
        {
            A2LStorage storage = Open("sample.a2l");
            storage.ImportOptionsEvent += (sender, e) => e.Options[ImportOptions.IO_A2L_SELECT_MODE] = ImportOptions.PAR_ASM_PREFER_XCP;
            Assert.True(storage.Load());
            var config = new RecordingConfiguration { Name = "A2L" };
            config.AddSignalSource(storage);
            Measurement speed = Assert.Single(storage.Modules).Signals.OfType<Measurement>().Single(s => s.Name == "VehicleSpeed");
            config.AddSignal(speed);
            string path = Path.Combine(Directory.CreateTempSubdirectory("a2lconfig").FullName, "config.cxp");
            try
            {
                Assert.True(StorageFactory<IConfigStorage>.GetStorage(path).Write(config));

                RecordingConfiguration loaded = StorageFactory<IConfigStorage>.GetStorage(path).Load();

                A2LStorage source = Assert.IsType<A2LStorage>(Assert.Single(loaded.SignalSources));
                Assert.Equal(Data("sample.a2l"), new Uri(source.SourcePath).LocalPath);
                Module module = Assert.Single(source.Modules);
                Assert.Equal("EngineEcu", module.Name);
                Measurement signal = Assert.IsAssignableFrom<Measurement>(Assert.Single(loaded.Signals.Values));
                Assert.Equal("VehicleSpeed", signal.Name);
                Assert.Same(module, signal.Module);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }
    }
}
