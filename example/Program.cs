using System;
using System.IO;
using System.Linq;
using DE.Velmerix.Parser.A2L;
using DE.Velmerix.Parser.A2L.Data;
using DE.Velmerix.Parser.A2L.Data.Ccp;
using DE.Velmerix.Parser.A2L.Data.Xcp;

namespace Example
{
    /// <summary>
    /// Prints what the given files hold: dotnet run --project example -- FILE...
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- FILE...");
                return 2;
            }

            int result = 0;
            foreach (string path in args)
            {
                switch (KindOf(path))
                {
                    case "a2l":
                        PrintA2l(path);
                        break;
                    case "missing":
                        Console.WriteLine($"{path}: file not found");
                        result = 1;
                        break;
                    default:
                        Console.WriteLine($"{path}: unknown file kind");
                        result = 1;
                        break;
                }
            }
            return result;
        }

        private static string KindOf(string path)
        {
            if (!File.Exists(path))
            {
                return "missing";
            }
            if (A2LParser.IsA2L(path))
            {
                return "a2l";
            }
            return "unknown";
        }

        private static void PrintA2l(string path)
        {
            A2LParser parser = A2LParser.Instance;
            Project project = parser.Load(path);
            if (project == null)
            {
                Console.WriteLine($"{path}: A2L without a PROJECT block");
            }
            else
            {
                Console.WriteLine($"{path}: A2L project {project.Name} \"{project.LongId}\" version {project.Version}, {project.Modules.Count} module(s)");
                foreach (Module module in project.Modules)
                {
                    Console.WriteLine($"module {module.Name} \"{module.LongId}\": byte order {module.ModCommon?.ByteOrder}, "
                        + $"{module.ModPar?.Memory?.Count ?? 0} memory segment(s), {module.CompuMethods.Count} compu method(s), "
                        + $"{module.CompuTabs.Count} compu tab(s), {module.Functions.Count} function(s), {module.Groups.Count} group(s)");
                    foreach (var ifData in module.IFData)
                    {
                        Console.WriteLine($"  IF_DATA {ifData.Key}: {Describe(ifData.Value)}");
                    }
                    foreach (Measurement meas in module.Measurements.Values)
                    {
                        module.CompuMethods.TryGetValue(meas.Conversion ?? string.Empty, out CompuMethod compu);
                        Console.WriteLine($"  measurement {meas.Name} {meas.DataType} at 0x{meas.EcuAddress:X} [{meas.LowerLimit} .. {meas.UpperLimit}] "
                            + $"conversion {meas.Conversion} ({compu?.ConversionType.ToString() ?? "unknown"}) {compu?.Unit}");
                        foreach (IfData ifData in meas.IFData)
                        {
                            Console.WriteLine($"    IF_DATA {Describe(ifData)}");
                        }
                    }
                }
            }
            foreach (A2LError error in parser.Errors)
            {
                Console.WriteLine($"  error {Path.GetFileName(error.File)}:{error.Line}: {error.Error}");
            }
        }

        private static string Describe(IfData data)
        {
            switch (data)
            {
                case IfDataXcp xcp:
                    XcpDaq daq = xcp.CommonParameters?.Daq;
                    string events = daq?.Events == null || daq.Events.Count == 0 ? "none" : string.Join(", ", daq.Events.Select(e => e.Name));
                    string text = $"XCP version 0x{xcp.Version:X4}, DAQ {daq?.ConfigType} with events {events}";
                    foreach (TransportLayer layer in xcp.TransportLayers)
                    {
                        text += layer is XcpOnCan can
                            ? $", XCP_ON_CAN master 0x{can.CanIdMaster:X} slave 0x{can.CanIdSlave:X} {can.Baudrate} Bd"
                            : $", {layer.GetType().Name}";
                    }
                    return text;
                case IfDataCcp ccp:
                    string ccpText = $"CCP {ccp.Sources.Count} source(s), {ccp.Rasters.Count} raster(s)";
                    if (ccp.TPBlob != null)
                    {
                        ccpText += $", CRO 0x{ccp.TPBlob.CrmId:X} DTO 0x{ccp.TPBlob.DtmId:X} {ccp.TPBlob.BaudRate} Bd";
                    }
                    if (ccp.KPBlob != null)
                    {
                        ccpText += $", KP_BLOB 0x{ccp.KPBlob.BaseAddress:X} size {ccp.KPBlob.NumberOfBytes}";
                    }
                    return ccpText;
                default:
                    return data.GetType().Name;
            }
        }
    }
}
