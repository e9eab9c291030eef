using System;
using System.IO;
using System.Linq;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.J1939;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Loads diagnose definitions from files under data/diagnose, which must sit next to the test
    /// binaries.
    /// </summary>
    public class DiagnoseTests
    {
        /// <summary>
        /// Resolves against the output folder, not the source tree, so the data files must be
        /// copied to the output.
        /// </summary>
        private static string Data(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "data", "diagnose", name);
        }

        /// <summary>
        /// Assert.Single fails on zero or on several matches, so signal names must be unique within
        /// one series.
        /// </summary>
        private static ISignal Signal(DiagnoseSeries series, string name)
        {
            return Assert.Single(series.Signals, s => s.Name == name);
        }

        [Fact]
        public void Obd2DiagStorage_Load_GivesDevicesServicesParametersAndSignals()
        {
            var storage = new Obd2DiagStorage();
            Assert.True(storage.CanHandle(Data("obd2.xml")));
            Assert.True(storage.Load());

            Assert.Equal(250000, storage.IP_BitRate);
            Assert.True(storage.IP_ExtendedFrames);
            Assert.Equal(60, storage.CP_ToP2Can);
            Assert.Equal(5100, storage.CP_ToP2sCan);
            Assert.True(storage.CP_SingleRequest);
            Assert.True(storage.CL_IgnOffAct);
            Assert.False(storage.CL_LogSupportedPar);

            Assert.Equal(2, storage.Devices.Count);
            // Devices come back in file order, so index 0 is the first device defined.
            var ecm = Assert.IsType<Obd2DiagDevice>(storage.Devices[0]);
            var tcm = Assert.IsType<Obd2DiagDevice>(storage.Devices[1]);
            Assert.Equal("ECM", ecm.Name);
            Assert.Equal(16, ecm.Address);
            Assert.Same(storage, ecm.Source);
            Assert.Equal("TCM", tcm.Name);
            Assert.Equal(24, tcm.Address);
            // extended frames: the index of a device is its place in the list
            Assert.Equal(1, tcm.GetIndex());

            // Dictionary order is not guaranteed, so keys are sorted before comparing.
            Assert.Equal(new[] { 1, 9 }, ecm.Services.Keys.OrderBy(k => k));
            Obd2DiagService current = ecm.Services[1];
            Assert.Equal("Show current data", current.Description);
            Assert.Same(ecm, current.Device);
            Assert.Equal(new[] { 0x05, 0x0C, 0x0D }, current.Parameters.Keys.OrderBy(k => k));

            Obd2Parameter rpmPar = current.Parameters[0x0C];
            // The name is built from service and PID in hex: service 1, PID 0x0C gives "PID_010C".
            Assert.Equal("PID_010C", rpmPar.Name);
            Assert.Equal(2, rpmPar.Length);
            Assert.Same(current, rpmPar.Service);
            Assert.Same(ecm, rpmPar.DiagDevice);
            // SingleRequest is set per parameter and can differ from the storage-wide
            // CP_SingleRequest.
            Assert.False(rpmPar.SingleRequest);
            Assert.True(current.Parameters[0x0D].SingleRequest);

            var rpm = Assert.IsType<DiagnoseSignal>(Signal(rpmPar, "RPM"));
            Assert.Equal(ByteOrder.MsbFirst, rpm.ByteOrder);
            Assert.Equal(16u, rpm.SignalType.DataSize);
            Assert.Equal(SignalBaseType.Unsigned, rpm.SignalType.BaseType);
            // The factor applies per raw count: raw 4096 gives 1024 rpm.
            Assert.Equal(0.25, Assert.IsType<FactorOffset>(rpm.Function).Factor);
            Assert.Equal("rpm", rpm.Unit);
            Assert.Equal("0", rpm.Format);
            Assert.Equal("Engine speed", rpm.Comment);
            Assert.Same(ecm, rpm.MeasureDevice);
            Assert.Contains(rpm, ecm.Signals);
            Assert.Same(rpmPar, Assert.Single(rpm.Series));

            var ect = Assert.IsType<DiagnoseSignal>(Signal(current.Parameters[0x05], "ECT"));
            Assert.Equal(ByteOrder.LsbFirst, ect.ByteOrder);
            Assert.Equal(-40.0, Assert.IsType<FactorOffset>(ect.Function).Offset);
            // The range spans 255 steps from the offset: -40 up to 215.
            Assert.Equal(-40.0, Convert.ToDouble(ect.ValueType.Min));
            Assert.Equal(215.0, Convert.ToDouble(ect.ValueType.Max));

            // a signal of more than 64 bits is left out, its parameter stays
            Obd2Parameter vin = ecm.Services[9].Parameters[0x02];
            Assert.Empty(vin.Signals);
            Assert.Equal(-1, vin.Length);

            // The second device has exactly one signal, so signals are kept per device.
            Assert.Equal("VSS_TCM", Assert.Single(tcm.Signals).Name);
        }

        /// <summary>
        /// Each storage type refuses files of the other protocol and plain text alike.
        /// </summary>
        [Theory]
        [InlineData("not_xml.txt", typeof(Obd2DiagStorage))]
        [InlineData("obd2.xml", typeof(J1939DiagStorage))]
        public void CanHandle_RefusesAFileWithoutADefinitionOfItsProtocol(string file, Type storageType)
        {
            // Every type used here needs a parameterless constructor and must derive from
            // DiagnoseStorage.
            var storage = (DiagnoseStorage)Activator.CreateInstance(storageType);

            Assert.False(storage.CanHandle(Data(file)));
            // Load after a refused CanHandle throws, so callers must check CanHandle first.
            Assert.Throws<InvalidOperationException>(() => storage.Load());
        }

        /// <summary>
        /// The ignition type decides which monitor signal name PID 01 gets on export.
        /// </summary>
        [Theory]
        [InlineData(eIgnitionType.Unknown, "CAT_SUP_00")]
        [InlineData(eIgnitionType.Compression, "HCCAT_SUP_00")]
        public void Obd2DiagDefinitionTemplate_ExportsFromEventsADefinitionThatLoads(eIgnitionType ignition, string monitor)
        {
            // A unique file name keeps parallel runs apart; finally removes it even when an
            // assertion fails.
            string output = Path.Combine(Path.GetTempPath(), "diag_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var analysis = new Obd2DiagDefinitionTemplate();
                Assert.True(analysis.SetTextFile(Data("obd2_events.txt")));
                Assert.True(analysis.AnalyzeEvents());
                // The ignition type is set after AnalyzeEvents and before the export that uses it.
                analysis.SetIgnitionType(ignition);
                Assert.True(analysis.ExportDiagnoseDefinition(null, output));

                var storage = new Obd2DiagStorage();
                Assert.True(storage.CanHandle(output));
                Assert.True(storage.Load());

                // Devices are numbered by ECU, and names of their parameters and signals carry the
                // same suffix, as in "RPM_00".
                Assert.Equal(new[] { "OBD2_00", "OBD2_01" }, storage.Devices.Select(d => d.Name));
                var first = (Obd2DiagDevice)storage.Devices[0];
                var second = (Obd2DiagDevice)storage.Devices[1];
                Assert.Equal(1, second.Address);

                Obd2DiagService current = first.Services[1];
                Assert.Equal(
                    new[] { 0x00, 0x01, 0x04, 0x05, 0x0C, 0x0D, 0x13, 0x20, 0x24, 0x2F, 0x33, 0x40, 0x42 },
                    current.Parameters.Keys.OrderBy(k => k));
                Assert.Equal("PID_010C_00", current.Parameters[0x0C].Name);
                Assert.Equal(0.25, Assert.IsType<FactorOffset>(Signal(current.Parameters[0x0C], "RPM_00").Function).Factor);

                // monitor status from the ECU of the ignition type
                Signal(current.Parameters[0x01], monitor);
                // oxygen sensor layout of PID 13, scaled by the maximum equivalence ratio of PID 4F
                var lambda = Signal(current.Parameters[0x24], "LAMBDA_B1S1_00");
                // A full 16-bit raw value of 65535 maps to an equivalence ratio of 4.0.
                Assert.Equal(4.0 / 65535, Assert.IsType<FactorOffset>(lambda.Function).Factor, 12);

                Assert.Contains(0x02, first.Services[9].Parameters.Keys);
                Assert.Contains(0x0A, first.Services[9].Parameters.Keys);
                Assert.Equal(new[] { 0x00, 0x05, 0x0D, 0x20, 0x24 }, second.Services[1].Parameters.Keys.OrderBy(k => k));
                // without PID 4F of its own the second ECU keeps the template's scaling
                lambda = Signal(second.Services[1].Parameters[0x24], "LAMBDA_B1S1_01");
                // Here 65536 raw steps span 2.0, so raw 32768 gives 1.0.
                Assert.Equal(2.0 / 65536, Assert.IsType<FactorOffset>(lambda.Function).Factor, 12);
            }
            finally
            {
                // File.Delete does not throw when the export never created the file.
                File.Delete(output);
            }
        }

        [Fact]
        public void J1939DiagStorage_Load_GivesDevicesAndParameterGroups()
        {
            var storage = new J1939DiagStorage();
            Assert.True(storage.CanHandle(Data("j1939.xml")));
            Assert.True(storage.Load());

            Assert.Equal(new[] { "Engine", "Transmission" }, storage.Devices.Select(d => d.Name));
            var engine = Assert.IsType<J1939DiagDevice>(storage.Devices[0]);
            Assert.Equal(3, ((DiagnoseDevice)storage.Devices[1]).Address);

            // Cast throws if any series of a J1939 device is not a parameter group; the groups
            // keep file order.
            var groups = engine.Series.Cast<J1939ParameterGroup>().ToList();
            Assert.Equal(new[] { 0xF004, 0xFEEE, 0xFECA }, groups.Select(g => g.PGN));
            // The name is "PGN_" plus the PGN in hex: 0xF004 gives "PGN_F004".
            Assert.Equal("PGN_F004", groups[0].Name);
            Assert.Same(engine, groups[0].DiagDevice);
            Assert.Equal(eDiagType.J1939, groups[0].DiagType);
            // A group without signals is still listed.
            Assert.Empty(groups[2].Signals);

            var speed = Assert.IsType<DiagnoseSignal>(groups[0].Signals[0]);
            Assert.Equal("EngSpeed", speed.Name);
            Assert.Equal("Engine Speed", speed.Comment);
            Assert.Equal("190", speed.SourceDescriptor);
            Assert.Same(engine, speed.MeasureDevice);
            // The device collects the signals of all its groups.
            Assert.Equal(3, engine.Signals.Count);
        }
    }
}
