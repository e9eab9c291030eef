using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DE.Velmerix.Parser.A2L;
using DE.Velmerix.Parser.A2L.Data;
using DE.Velmerix.Parser.A2L.Data.Ccp;
using DE.Velmerix.Parser.A2L.Data.Xcp;
using Xunit;

namespace Tests
{
    // A2LParser is a singleton: its tests share one collection so that they never run at the same time.
    [Collection("A2LParser")]
    public class A2lParserTests
    {
        private static string Data(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "data", name);
        }

        [Fact]
        public void Load_Sample_GivesTheModel()
        {
            A2LParser parser = A2LParser.Instance;
            Project project = parser.Load(Data("sample.a2l"));

            Assert.Empty(parser.Errors);
            Assert.Equal(0x0161, parser.FileVerion);
            Assert.Equal("SampleProject", project.Name);
            Assert.Equal("V1.2", project.Version);
            Assert.Equal("P4711", project.ProjectNo);
            Module module = Assert.Single(project.Modules);
            Assert.Equal("EngineEcu", module.Name);
            Assert.Equal(ByteOrder.LsbFirst, module.ModCommon.ByteOrder);

            MemorySegment segment = Assert.IsType<MemorySegment>(Assert.Single(module.ModPar.Memory));
            Assert.Equal("Cal", segment.Name);
            Assert.Equal(ProgramType.Data, segment.ProgramType);
            Assert.Equal(MemoryType.Flash, segment.MemoryType);
            Assert.Equal(0x8000u, segment.Address);
            Assert.Equal(0x1000u, segment.Size);

            Assert.Equal(4.0, module.CompuMethods["CM_Speed"].Coeffs.F);
            Assert.Equal(0.5, module.CompuMethods["CM_Kmh"].CoeffsLinear.Factor);
            Assert.Equal(-10.0, module.CompuMethods["CM_Kmh"].CoeffsLinear.Offset);
            Assert.Equal("X1*0.1-40", module.CompuMethods["CM_Temp"].Formula.FormulaString);
            Assert.Equal(ConversionType.TabNoInterpolation, module.CompuMethods["CM_Step"].ConversionType);
            Assert.Equal("VT_Gear", module.CompuMethods["CM_Gear"].CompuTab);
            CompuTab volt = Assert.IsType<CompuTab>(module.CompuTabs["CT_Volt"]);
            Assert.Equal(new[] { 0.0, 512.0, 1023.0 }, volt.InValue);
            Assert.Equal(new[] { 0.0, 2.5, 5.0 }, volt.OutValue);
            CompuVTab gear = Assert.IsType<CompuVTab>(module.CompuTabs["VT_Gear"]);
            Assert.Equal(new[] { "Neutral", "First", "Second" }, gear.OutVal);
            Assert.Equal("unknown", gear.DefaultValue);
            CompuVTabRange level = Assert.IsType<CompuVTabRange>(module.CompuTabs["VTR_Level"]);
            Assert.Equal(new[] { 49.0, 100.0 }, level.InValUpper);
            Assert.Equal(new[] { "low", "high" }, level.OutVal);

            Assert.Equal(6, module.Measurements.Count);
            Measurement speed = module.Measurements["EngineSpeed"];
            Assert.Equal(DataType.UWord, speed.DataType);
            Assert.Equal(0x1000, speed.EcuAddress);
            Assert.Equal(8000.0, speed.UpperLimit);
            Assert.Equal(ByteOrder.MsbFirst, speed.ByteOrder);
            KPBlob kp = Assert.IsType<IfDataCcp>(Assert.Single(speed.IFData)).KPBlob;
            Assert.Equal(0x1000ul, kp.BaseAddress);
            Assert.Equal(2ul, kp.NumberOfBytes);
            Assert.Equal(0x3FFu, module.Measurements["SensorVolt"].BitMask);
            Assert.True(module.Measurements["FillLevel"].Writable);

            // FUNCTION and GROUP come from sample_part.a2l through /include.
            Function function = module.Functions["F_Engine"];
            Assert.Equal("1.0", function.FunctionVersion);
            Assert.Equal(new[] { "EngineSpeed", "VehicleSpeed" }, function.OutMeasurement);
            Group group = Assert.Single(module.Groups);
            Assert.True(group.Root);
            Assert.Equal(new[] { "EngineSpeed", "VehicleSpeed", "CoolantTemp" }, group.Measurements);
            Assert.Equal(new[] { "F_Engine" }, group.Functions);

            IfDataCcp ccp = Assert.IsType<IfDataCcp>(module.IFData["ASAP1B_CCP"]);
            Assert.Equal(0x7E0ul, ccp.TPBlob.CrmId);
            Assert.Equal(0x7E1ul, ccp.TPBlob.DtmId);
            Assert.Equal(500000ul, ccp.TPBlob.BaudRate);
            Assert.Equal(new[] { 0 }, Assert.Single(ccp.Sources).DaqListBlob.Rasters);
            Assert.Equal("fast", Assert.Single(ccp.Rasters).ShortName);

            IfDataXcp xcp = Assert.IsType<IfDataXcp>(module.IFData["XCPplus"]);
            Assert.Equal(0x0102u, xcp.Version);
            Assert.Equal(8, xcp.CommonParameters.ProtocolLayer.MaxCto);
            XcpDaq daq = xcp.CommonParameters.Daq;
            Assert.Equal(DaqConfigType.Dynamic, daq.ConfigType);
            Assert.True(daq.PrescalerSupported);
            Assert.Equal(new[] { "10ms", "100ms" }, daq.Events.Select(e => e.Name));
            Assert.Equal(100, daq.Events[1].TimeCycle);
            XcpOnCan can = Assert.IsType<XcpOnCan>(Assert.Single(xcp.TransportLayers));
            Assert.Equal(0x7E0u, can.CanIdMaster);
            Assert.Equal(0x7E1u, can.CanIdSlave);
            Assert.Equal(500000ul, can.Baudrate);
        }

        [Theory]
        [InlineData("ASAP2_VERSION 1 61\n/begin PROJECT P \"\" /end PROJECT", true)]
        [InlineData("/* no version */ /begin PROJECT P \"\" /end PROJECT", true)]
        [InlineData("PROJECT {", true)]
        [InlineData("<Project Sdk=\"Microsoft.NET.Sdk\">", false)]
        public void IsA2L_TellsA2lFilesFromOthers(string text, bool expected)
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, text);
                Assert.Equal(expected, A2LParser.IsA2L(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData(9, "Required value count missing, Block: EVENT")]   // EVENT with too few values
        [InlineData(13, "Incorrect FORMAT specified, Character: 0x7G1")] // bad hex number
        [InlineData(14, "Incorrect FORMAT specified, Character: 300")]   // number too large for a byte
        [InlineData(15, "Unknown Block")]                               // unknown block in XCP_ON_CAN
        [InlineData(20, "Incorrect FORMAT specified, Character: abc")]   // bad floating point number
        [InlineData(23, "Incorrect FORMAT specified, Character: 0x10G0")] // bad address
        [InlineData(30, "/end tag is not alow")]                        // block closed by another name
        [InlineData(31, "File not found")]                              // /include of a missing file
        public void Load_BadFile_ReportsEachFaultAtItsLine(int line, string text)
        {
            A2LParser parser = A2LParser.Instance;
            parser.Load(Data("bad.a2l"));

            Assert.Contains(parser.Errors, e => e.Line == (ulong)line && e.Error.Contains(text));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Load_BadFile_KeepsOrDiscardsFaultyBlocks(bool discard)
        {
            A2LParser parser = A2LParser.Instance;
            var reported = new List<ParseEventArgs>();
            EventHandler<ParseEventArgs> handler = (sender, args) => reported.Add(args);
            parser.ParseEvent += handler;
            parser.DiscardErrorousBlocks = discard;
            try
            {
                Project project = parser.Load(Data("bad.a2l"));

                Module module = Assert.Single(project.Modules);
                Assert.Equal(0x2000, module.Measurements["GoodOne"].EcuAddress);
                Assert.Equal(!discard, module.Measurements.ContainsKey("BadAddress"));
                Assert.Equal(!discard, module.Measurements.ContainsKey("WrongEnd"));
                Assert.Equal(!discard, module.CompuTabs.ContainsKey("CT_Bad"));
                if (!discard)
                {
                    Assert.True(module.Measurements["BadAddress"].HasError);
                }
                Assert.Equal(parser.Errors.Select(e => e.Error),
                    reported.Where(r => r.EventType == ParseEventType.Error).Select(r => r.Message));
            }
            finally
            {
                parser.ParseEvent -= handler;
                parser.DiscardErrorousBlocks = false;
            }
        }
    }
}
