/*
 * Reads each file named on the command line, works out its kind and prints a text summary of what
 * it holds; with --card it also writes every collected logger to a card folder and reads that card
 * back. Main sends each path through KindOf, whose result picks one of the Print methods. The
 * Print methods for projects add every logger they list to one shared collection, which WriteCard
 * then uses. Storage errors are gathered in the static Errors list through Load, and Main prints
 * and clears that list after each file, so each file's errors appear right after its own lines.
 * The exit code is 0 on success, 1 if any file or the card step failed, and 2 on bad arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.Parser.A2L;
using DE.Velmerix.Parser.A2L.Data;
using DE.Velmerix.Parser.A2L.Data.Ccp;
using DE.Velmerix.Parser.A2L.Data.Xcp;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;
using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig;
using Project = DE.Velmerix.Parser.A2L.Data.Project;
using UniConfProject = DE.Velmerix.UniConf.Base.Model.Project;

namespace Example
{
    /// <summary>
    /// Prints what the given files hold and, with --card DIR, writes the loaded projects' loggers to a card and reads it back:
    /// dotnet run --project example -- FILE... [--card DIR]
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Shared by Load and Main: it fills up while one file is handled and is emptied after that
        /// file's lines, so errors never carry over to the next file.
        /// </summary>
        private static readonly List<string> Errors = new List<string>();

        private static int Main(string[] args)
        {
            int card = Array.IndexOf(args, "--card");
            // Array.IndexOf finds only the first "--card", and that flag must be followed by
            // exactly one argument, the last one. For example, "a.a2l --card out" gives card = 1
            // and length 3, so it passes. "a.a2l --card" and "--card out b.a2l" both fail and
            // return 2.
            if (args.Length == 0 || card == args.Length - 1 || (card >= 0 && card != args.Length - 2))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- FILE... [--card DIR]");
                return 2;
            }

            // Set to 1 by a missing or unknown file and ORed with the card result. Errors reported
            // while parsing or loading are printed but do not change it.
            int result = 0;
            var loggers = new Collection<IDataLogger>();
            // With --card only the arguments before it are files, so the card folder itself is
            // never examined.
            foreach (string path in card < 0 ? args : args.Take(card))
            {
                // Type patterns are tried top to bottom, so an object that implements several
                // storage interfaces is handled by the first one listed. Project storage comes
                // before summary, configuration and signal source.
                switch (KindOf(path))
                {
                    case "a2l":
                        PrintA2l(path);
                        break;
                    // Loggers of the loaded project are added to the shared collection here, so
                    // they can be written to the card later.
                    case IProjectStorage storage:
                        PrintProject($"{path}: ", Load(storage, storage.Load), loggers);
                        break;
                    case ISummaryStorage storage:
                        ProjectSummary summary;
                        // Only the summary storage is disposed, and only after its contents have
                        // been read.
                        using (storage)
                        {
                            summary = Load(storage, storage.Load);
                        }
                        Console.WriteLine($"{path}: summary {summary.Name}, {summary.Configurations.Count} configuration(s), {summary.Projects.Count} project(s)");
                        foreach (RecordingConfiguration config in summary.Configurations)
                        {
                            // Contained configurations and projects get an empty head, because the
                            // summary line above already names the file.
                            PrintConfiguration(string.Empty, config);
                        }
                        foreach (var item in summary.Projects)
                        {
                            PrintProject(string.Empty, item, loggers);
                        }
                        break;
                    case IConfigStorage storage:
                        PrintConfiguration($"{path}: ", Load(storage, storage.Load));
                        break;
                    case ISignalSource source:
                        PrintSignalSource(path, source);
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
                // Prints the errors gathered by Load for this file after its normal lines, then
                // clears them for the next file.
                Errors.ForEach(Console.WriteLine);
                Errors.Clear();
            }
            if (card >= 0)
            {
                result |= WriteCard(args[card + 1], loggers);
            }
            return result;
        }

        /// <summary>
        /// Returns either a marker string or the first storage object that accepts the path. Main
        /// switches on the runtime type of this result.
        /// </summary>
        private static object KindOf(string path)
        {
            if (!File.Exists(path))
            {
                return "missing";
            }
            if (A2LParser.IsA2L(path))
            {
                return "a2l";
            }
            // Each factory returns null when it cannot handle the path, so the first one that
            // returns an object wins. The order matters for formats more than one factory would
            // accept. The object casts give the ?? chain one common type, so both strings and
            // storage objects can flow through it.
            return (object)ProjectStorageFactory.GetStorage(path)
                ?? (object)StorageFactory<ISummaryStorage>.GetStorage(path)
                ?? (object)StorageFactory<IConfigStorage>.GetStorage(path)
                ?? (object)SignalSourceFactory.GetStorage(path)
                ?? "unknown";
        }

        /// <summary>Loads through a storage, keeping the errors it reports for the end of the file's lines.</summary>
        private static T Load<T>(IStorage storage, Func<T> load)
        {
            // The handler is attached before load is called, so errors raised while loading are
            // captured too.
            storage.ErrorEvent += (sender, e) => Errors.Add($"  error {e.Error}");
            return load();
        }

        private static void PrintA2l(string path)
        {
            // The parser's Errors are read after Load below and printed at the end, whether or not
            // a project was found.
            A2LParser parser = A2LParser.Instance;
            Project project = parser.Load(path);
            // A null project means the file had no PROJECT block. The parser errors are still
            // listed below.
            if (project == null)
            {
                Console.WriteLine($"{path}: A2L without a PROJECT block");
            }
            else
            {
                Console.WriteLine($"{path}: A2L project {project.Name} \"{project.LongId}\" version {project.Version}, {project.Modules.Count} module(s)");
                foreach (Module module in project.Modules)
                {
                    // Optional blocks are read with ?., so a missing MOD_COMMON prints an empty
                    // byte order and a missing MOD_PAR prints zero memory segments.
                    Console.WriteLine($"module {module.Name} \"{module.LongId}\": byte order {module.ModCommon?.ByteOrder}, "
                        + $"{module.ModPar?.Memory?.Count ?? 0} memory segment(s), {module.CompuMethods.Count} compu method(s), "
                        + $"{module.CompuTabs.Count} compu tab(s), {module.Functions.Count} function(s), {module.Groups.Count} group(s)");
                    foreach (var ifData in module.IFData)
                    {
                        Console.WriteLine($"  IF_DATA {ifData.Key}: {Describe(ifData.Value)}");
                    }
                    foreach (Measurement meas in module.Measurements.Values)
                    {
                        // A null conversion name is replaced before the lookup. When no compu
                        // method matches, compu stays null, so the line shows "unknown" and no
                        // unit.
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
                // Only the file name is printed, not the full path, so errors from included files
                // stay short.
                Console.WriteLine($"  error {Path.GetFileName(error.File)}:{error.Line}: {error.Error}");
            }
        }

        /// <summary>
        /// head prefixes the first line only. It is "path: " when the project is the file's own
        /// content and empty inside a summary.
        /// </summary>
        private static void PrintProject(string head, UniConfProject project, Collection<IDataLogger> loggers)
        {
            Console.WriteLine($"{head}project {project.Name}: {project.DataLogger.Count} logger(s), {project.DataConversions.Count} conversion(s), "
                + $"{project.TransportConfigurations.Count} transport configuration(s)");
            foreach (IDataLogger logger in project.DataLogger)
            {
                // The card step writes these collected loggers, so a logger listed twice across
                // the input files is added twice.
                loggers.Add(logger);
                Console.WriteLine($"  logger {logger.GetType().Name} serial number {logger.SerNo}, VIN {logger.Vin}, firmware {logger.Firmware?.VersionString}, "
                    + $"configuration {logger.Configuration?.Guid} \"{logger.Configuration?.Name}\", transport {logger.Transport?.Name ?? "none"}, conversion {logger.Conversion?.Name ?? "none"}");
            }
            foreach (Conversion conversion in project.DataConversions)
            {
                // Lists only the runtime type names of the conversion targets, joined with commas.
                Console.WriteLine($"  conversion {conversion.Id} {conversion.Name}: {string.Join(", ", conversion.Targets.Select(t => t.GetType().Name))}");
            }
            foreach (TransportConfiguration transport in project.TransportConfigurations)
            {
                Console.WriteLine($"  transport {transport.Id} {transport.Name}: {transport.HardwareInterface?.GetType().Name} {transport.HardwareInterface?.Name}, "
                    + $"target {transport.Target?.GetType().Name ?? "none"}");
            }
        }

        private static void PrintConfiguration(string head, RecordingConfiguration config)
        {
            // Gives the counts first, then one indented line per interface, signal source, signal,
            // trigger and group.
            Console.WriteLine($"{head}configuration {config.Name} {config.Guid}: {config.Interfaces.Count} interface(s), {config.SignalSources.Count} signal source(s), "
                + $"{config.Signals.Count} signal(s), {config.Conditions.Count} condition(s), {config.Trigger.Count} trigger(s), {config.Groups.Count} group(s)");
            foreach (LoggerInterface item in config.Interfaces)
            {
                Console.WriteLine($"  interface {item.InterfaceNumber} {item.Name}: {item.HWInterface?.GetType().Name}");
            }
            foreach (ISignalSource source in config.SignalSources)
            {
                Console.WriteLine($"  signal source {source.Name}: {source.SourceTypeString} {source.SourcePath}");
            }
            foreach (ISignal signal in config.Signals.Values)
            {
                // The unit, if any, goes inside the parentheses after the type name, e.g.
                // "(CarrierSignal, km/h)".
                Console.WriteLine($"  signal {signal.Name} ({signal.GetType().Name}{Unit(signal)}) of {signal.MeasureDevice?.Name ?? "no device"}");
            }
            foreach (ITrigger trigger in config.Trigger)
            {
                Console.WriteLine($"  trigger {trigger.Name} ({trigger.GetType().Name}), follow-up {trigger.FollowUpTime}");
            }
            foreach (IGroup group in config.Groups)
            {
                Console.WriteLine($"  group {group.Name} ({group.GetType().Name}), trigger {group.Trigger?.Name ?? "none"}");
            }
        }

        /// <summary>
        /// Only a CarrierSignal has a unit here. Every other signal, and a carrier signal with a
        /// null or empty unit, yields an empty string so nothing is added.
        /// </summary>
        private static string Unit(ISignal signal)
        {
            string unit = (signal as CarrierSignal)?.Unit;
            return string.IsNullOrEmpty(unit) ? string.Empty : ", " + unit;
        }

        private static void PrintSignalSource(string path, ISignalSource source)
        {
            // The signal source loads itself and reports success as a bool. The device list is
            // still printed when loading failed, marked "(not loaded)".
            bool loaded = Load(source, source.Load);
            Console.WriteLine($"{path}: {source.GetType().Name} signal source{(loaded ? string.Empty : " (not loaded)")}, {source.Devices.Count} device(s)");
            foreach (IMeasureDevice device in source.Devices)
            {
                Console.WriteLine($"  device {device.Name} ({device.GetType().Name}): {device.Series.Count} message(s), {device.Signals.Count} signal(s)");
                foreach (ISeries message in device.Series)
                {
                    // Only CAN messages carry an identifier, which is printed in hex after the
                    // name. Other series print just their name.
                    string id = message is CanMessage can ? $" 0x{can.MessageId:X}" : string.Empty;
                    Console.WriteLine($"    message {message.Name}{id} ({message.GetType().Name}): {string.Join(", ", message.Signals.Select(s => s.Name))}");
                }
                foreach (ISignal signal in device.Signals)
                {
                    Console.WriteLine($"    signal {signal.Name} ({signal.GetType().Name}{Unit(signal)})");
                }
            }
        }

        /// <summary>
        /// Formats DIR as a card, writes the loggers' measurement and transport configurations to it and reads it back.
        /// </summary>
        private static int WriteCard(string dir, Collection<IDataLogger> loggers)
        {
            // Fails before creating or formatting the folder when no input file supplied a logger.
            if (loggers.Count == 0)
            {
                Console.WriteLine($"{dir}: no logger of a project to write to the card");
                return 1;
            }
            Directory.CreateDirectory(dir);
            string card = CardUri(Path.GetFullPath(dir));
            // A non-zero result from FormatCard is treated as failure.
            if (MemoryCard.FormatCard(card, 64, 0, 1, 1) != 0)
            {
                Console.WriteLine($"{dir}: cannot be formatted as a card");
                return 1;
            }
            using (var service = new ServiceAccessor(new Uri(card)))
            {
                // Both configuration types are requested at once by ORing the flags. A false
                // result stops the step before the card is read back.
                if (!service.Write(loggers, ConfigurationType.Measurement | ConfigurationType.Transport))
                {
                    Console.WriteLine($"{dir}: the configurations were not all written");
                    return 1;
                }
            }

            // A unique temporary folder keeps repeated or parallel runs from mixing their copies.
            string copy = Path.Combine(Path.GetTempPath(), "example-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(copy);
            // The finally block deletes the temporary copy on every exit from this block,
            // including the "no card" return and any exception.
            try
            {
                using (var accessor = new CardAccessor())
                {
                    if (!accessor.Select(new Uri(card)))
                    {
                        Console.WriteLine($"{dir}: no card");
                        return 1;
                    }
                    // Copies the card's content into the temporary folder so it can be examined as
                    // ordinary files.
                    accessor.WriteAll(new Uri(copy), true);
                    // Single throws unless exactly one MSR.cxp exists anywhere under the copy.
                    string measurement = Directory.GetFiles(copy, "MSR.cxp", SearchOption.AllDirectories).Single();
                    // The stream is opened through the registered "V0000" factory. The query and
                    // fragment added to the file's card URI name the part to read.
                    using (IUcfsStream input = UcfsRegistry.Instance.GetFactory("V0000").OpenStream(
                        new Uri(CardUri(measurement) + "?R#MeasurementConfig"), false, null))
                    {
                        // The properties are cast straight to their expected kinds, so a property
                        // of another kind throws InvalidCastException.
                        var deviceType = (IRec09DeviceType)((IUcfsWordProperty)input.GetProperty(IUcfsProperty.KeyDeviceType)).Value;
                        string uuid = ((IUcfsStringProperty)input.GetProperty(IUcfsProperty.KeyUuid)).Value;
                        input.Close();
                        Console.WriteLine($"{dir}: card of serial number {accessor.LoggerSerNo}, UUID {uuid}, device type {deviceType}, "
                            + $"{accessor.CapacityContainer} bytes, {accessor.Used} bytes of recorder data");
                    }
                }
                // Sorting with ordinal comparison and printing relative paths with forward slashes
                // keeps the listing the same on every platform.
                foreach (string file in Directory.GetFiles(copy, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    Console.WriteLine($"  stream {Path.GetRelativePath(copy, file).Replace('\\', '/')}: {new FileInfo(file).Length} bytes");
                }
            }
            finally
            {
                Directory.Delete(copy, true);
            }
            return 0;
        }

        /// <summary>The UCFS location of a card folder or card file, as the library's card code takes it.</summary>
        private static string CardUri(string path)
        {
            return "velmerix-ucfs+file:///" + path.Replace('\\', '/').TrimStart('/');
        }

        /// <summary>
        /// Gives details for XCP and CCP IF_DATA and only the type name for any other kind.
        /// </summary>
        private static string Describe(IfData data)
        {
            switch (data)
            {
                case IfDataXcp xcp:
                    XcpDaq daq = xcp.CommonParameters?.Daq;
                    // A missing DAQ block, a null event list and an empty event list all print
                    // "none".
                    string events = daq?.Events == null || daq.Events.Count == 0 ? "none" : string.Join(", ", daq.Events.Select(e => e.Name));
                    string text = $"XCP version 0x{xcp.Version:X4}, DAQ {daq?.ConfigType} with events {events}";
                    foreach (TransportLayer layer in xcp.TransportLayers)
                    {
                        // CAN transport layers show their master and slave identifiers and baud
                        // rate. Every other layer shows just its type name.
                        text += layer is XcpOnCan can
                            ? $", XCP_ON_CAN master 0x{can.CanIdMaster:X} slave 0x{can.CanIdSlave:X} {can.Baudrate} Bd"
                            : $", {layer.GetType().Name}";
                    }
                    return text;
                case IfDataCcp ccp:
                    string ccpText = $"CCP {ccp.Sources.Count} source(s), {ccp.Rasters.Count} raster(s)";
                    // The TP_BLOB and KP_BLOB parts are added only when present, so a bare CCP
                    // block prints just its source and raster counts.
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
