/*
 * Loads an A2L file through the shared A2LParser and maps each parsed module into the model:
 * memory segments, measurements with conversion, limits and bit masks, and the CCP or XCP devices.
 * Load must follow a successful CanHandle, which sets Current. Load resets the collections, relays
 * parser progress and errors as events, then calls AddModule for each module. Errors go through
 * RaiseError, which sets hasErrors unless errorsReported is cleared, and that flag decides the
 * result of Load. A module offering both protocols gets its choice from import options or a
 * decision event, and cancelling that event aborts the load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using DE.Velmerix.Parser.A2L;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Storage.Events;
using A2lData = DE.Velmerix.Parser.A2L.Data;
using A2lCcp = DE.Velmerix.Parser.A2L.Data.Ccp;
using A2lXcp = DE.Velmerix.Parser.A2L.Data.Xcp;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage
{
    /// <summary>
    /// Signal source of an ASAP2 (A2L) file: one <see cref="Module"/> per A2L module with its measurements,
    /// and the CCP or XCP devices its IF_DATA sections describe.
    /// </summary>
    public sealed partial class A2LStorage : AbstractSignalSource
    {
        /// <summary>
        /// Keys of the module IF_DATA blocks looked up in AddModule; the XCPplus key is tried
        /// before the plain XCP key.
        /// </summary>
        private const string IfDataCcp = "ASAP1B_CCP";
        private const string IfDataXcp = "XCP";
        private const string IfDataXcpPlus = "XCPplus";

        /// <summary>
        /// Options supplied by the import-options event at the start of each Load and read by
        /// SelectProtocol.
        /// </summary>
        private Dictionary<string, string> importOptions;
        private Collection<Module> modules;
        /// <summary>
        /// hasErrors records whether any error was raised since Load began. When errorsReported is
        /// false, RaiseError drops errors entirely. lastProgress holds the last parser percentage
        /// so that unchanged values are not reported again.
        /// </summary>
        private bool hasErrors;
        private bool errorsReported;
        private byte lastProgress;

        /// <summary>
        /// Standard constructor of an <see cref="A2LStorage"/>.
        /// </summary>
        internal A2LStorage()
        {
            modules = new Collection<Module>();
        }

        /// <summary>
        /// Constructs an A2LStorage from a file.
        /// </summary>
        /// <param name="filePath">A string that represents the file path to create from.</param>
        internal A2LStorage(string filePath)
            : this()
        {
            // Check if file and Extension are valid.
            if (base.CanHandle(filePath))
            {
                // Here the base check is used, not the A2L content check of the override; only an
                // accepted path sets Location.
                Location = Current;
            }
        }

        /// <summary>
        /// The modules (measuring blocks) of the A2L file.
        /// </summary>
        public Collection<Module> Modules
        {
            get { return modules; }
        }

        /// <summary>
        /// An A2L file is read on the "PC", so no device connection needed.
        /// </summary>
        public override bool UseDeviceInterface
        {
            get { return false; }
        }

        /// <summary>
        /// Checks that the file is an A2L file (ASAP2_VERSION, A2ML_VERSION or a PROJECT block first).
        /// </summary>
        /// <returns>True if the file is an A2L file</returns>
        public override bool CanHandle(string filePath)
        {
            // base method sets also Current member.
            base.CanHandle(filePath);

            // Failure of either check clears Current, which makes a later Load throw.
            if (!Current.IsFile || !A2LParser.IsA2L(Current.LocalPath))
            {
                Current = null;
                return false;
            }

            // Store the file path.
            SourcePath = Current.ToString();
            return true;
        }

        /// <summary>
        /// Reads the A2L file and maps its modules, measurements and CCP/XCP devices into the model.
        /// </summary>
        /// <returns>True if neither the parser nor the mapping reported an error.</returns>
        public override bool Load()
        {
            // Current is non-null only after a successful CanHandle.
            if (Current == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
            }

            // Import options are fetched anew on every Load and later decide the protocol of
            // modules with both CCP and XCP.
            var ev = new ImportOptionsEventArgs();
            OnImportOptionsEvent(ev);
            importOptions = ev.Options;

            // All results of a previous Load are discarded, and errorsReported is set to true so
            // that mapping errors are counted.
            Devices.Clear();
            modules.Clear();
            hasErrors = false;
            errorsReported = true;
            lastProgress = 0;

            // The parser is a shared instance, so the progress handler is attached only for the
            // parse and removed in finally even when parsing throws.
            A2LParser parser = A2LParser.Instance;
            A2lData.Project project;
            parser.ParseEvent += OnParseEvent;
            try
            {
                project = parser.Load(Current.LocalPath);
            }
            finally
            {
                parser.ParseEvent -= OnParseEvent;
            }

            // Parser errors keep their own file and line and count toward the result even when a
            // project is returned.
            foreach (A2LError error in parser.Errors)
            {
                RaiseError(error.Error, error.File, error.Line);
            }

            // A null project ends the load as failed without building modules.
            if (project == null)
            {
                return false;
            }

            Version = new VelmerixVersion((ushort)parser.FileVerion);

            foreach (A2lData.Module a2lModule in project.Modules)
            {
                // Step 2 of 2 is reported at 100 percent for every module, with the module name as
                // description.
                ReportProgress(2, string.Format(CultureInfo.CurrentUICulture, ResSignalSource.A2LStepProceeding, a2lModule.Name), 100);
                AddModule(a2lModule);
            }

            // True only if no error was raised while errorsReported was set.
            return !hasErrors;
        }

        private void OnParseEvent(object sender, ParseEventArgs e)
        {
            // Only progress events are used, and only when the percentage changed, e.g. a sequence
            // 40, 40, 41 reports 40 and 41 once each.
            if (e.EventType == ParseEventType.Progress && e.Value != lastProgress)
            {
                lastProgress = (byte)e.Value;
                ReportProgress(1, ResSignalSource.A2LStepReading, lastProgress);
            }
        }

        /// <summary>
        /// Every progress report declares two steps: reading the file (1) and mapping the modules
        /// (2).
        /// </summary>
        private void ReportProgress(byte step, string description, byte progress)
        {
            var args = new ProgressEventArgs(progress);
            args.Steps = 2;
            args.CurrentStep = step;
            args.CurrentDescription = description;
            OnProgressEvent(args);
        }

        private void RaiseError(string message, string file, ulong line)
        {
            // While errorsReported is false the error is dropped and hasErrors is left unchanged;
            // the default devices are built in that state.
            if (!errorsReported)
            {
                return;
            }
            hasErrors = true;
            var args = new ErrorEventArgs();
            args.Error = message;
            // Errors without a file are attributed to the loaded A2L file, and the line is cast to
            // uint.
            args.File = file ?? Current.LocalPath;
            args.Line = (uint)line;
            OnErrorEvent(args);
        }

        private void RaiseError(string message, string element)
        {
            // Prefixes the element name, e.g. element M and message x give "M: x".
            RaiseError(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", element, message), null, 0);
        }

        private void AddModule(A2lData.Module a2lModule)
        {
            // Order matters: the protocol is chosen before the measurements because their class
            // depends on it, and the measurements are built before the devices because XCP
            // predefined ODTs are bound to them.
            var module = new Module();
            module.Name = a2lModule.Name ?? string.Empty;
            module.Comment = a2lModule.LongId ?? string.Empty;
            module.SignalSource = this;
            AddMemorySegments(module, a2lModule);

            A2lData.IfData ifData;
            A2lCcp.IfDataCcp ccp = null;
            A2lXcp.IfDataXcp xcp = null;
            if (a2lModule.IFData.TryGetValue(IfDataCcp, out ifData))
            {
                // A block under the key that is not of the expected parser type is treated as
                // absent.
                ccp = ifData as A2lCcp.IfDataCcp;
            }
            // XCPplus takes precedence: the plain XCP block is looked up only when no XCPplus
            // block exists.
            if (a2lModule.IFData.TryGetValue(IfDataXcpPlus, out ifData) || a2lModule.IFData.TryGetValue(IfDataXcp, out ifData))
            {
                xcp = ifData as A2lXcp.IfDataXcp;
            }

            Protocol protocol = SelectProtocol(module.Name, ccp != null, xcp != null);
            // SourceTypeString is set per module, so with several modules the last one with a
            // protocol decides it.
            if (protocol == Protocol.Ccp)
            {
                SourceTypeString = ResSignalSource.A2lTypeCcp;
            }
            else if (protocol == Protocol.Xcp)
            {
                SourceTypeString = ResSignalSource.A2lTypeXcp;
            }

            // The byte order from MOD_COMMON is the fallback for measurements that declare none.
            A2lData.ByteOrder defaultOrder = a2lModule.ModCommon != null ? a2lModule.ModCommon.ByteOrder : A2lData.ByteOrder.None;
            var measurements = new List<Measurement>();
            foreach (A2lData.Measurement a2lMeasurement in a2lModule.Measurements.Values)
            {
                // Measurements flagged Skip are not imported, so predefined ODTs cannot be matched
                // to them.
                if (a2lMeasurement.Skip)
                {
                    continue;
                }
                Measurement measurement = CreateMeasurement(a2lModule, a2lMeasurement, protocol, defaultOrder);
                measurement.Module = module;
                module.Signals.Add(measurement);
                measurements.Add(measurement);
            }

            var devices = new List<ProtocolDevice>();
            if (protocol == Protocol.Ccp)
            {
                // CCP yields at most one device; when building it fails, no default CCP device is
                // set either.
                CcpDevice device = CreateCcpDevice(module, ccp, module.Name);
                if (device != null)
                {
                    // the module's default device is built alike; its findings were reported with the first
                    errorsReported = false;
                    module.DefaultDevices[Module.Ccp] = CreateCcpDevice(module, ccp, module.Name);
                    errorsReported = true;
                    devices.Add(device);
                }
            }
            else if (protocol == Protocol.Xcp)
            {
                devices.AddRange(CreateXcpDevices(module, xcp, measurements));
            }

            foreach (ProtocolDevice device in devices)
            {
                module.Devices.Add(device);
                Devices.Add(device);
            }
            // Every measurement of the module is measured through the first device, e.g. the CAN
            // device when the XCP block lists CAN before Ethernet.
            if (devices.Count > 0)
            {
                foreach (Measurement measurement in measurements)
                {
                    measurement.MeasureDevice = devices[0];
                }
            }

            modules.Add(module);
        }

        /// <summary>
        /// Chooses the protocol of a module; where it offers CCP and XCP the import option IO_A2L_SELECT_MODE
        /// and the decision event decide.
        /// </summary>
        private Protocol SelectProtocol(string moduleName, bool hasCcp, bool hasXcp)
        {
            // Without any IF_DATA an error is raised, and Protocol.None makes the measurements
            // plain Measurement objects and adds no device.
            if (!hasCcp && !hasXcp)
            {
                RaiseError(string.Format(CultureInfo.CurrentUICulture, ResSignalSource.A2lMessageIfDataMissing, moduleName), null, 0);
                return Protocol.None;
            }
            if (!hasXcp)
            {
                return Protocol.Ccp;
            }
            if (!hasCcp)
            {
                return Protocol.Xcp;
            }

            // Only a module with both blocks reaches the decision event, which offers both
            // protocols.
            var args = new DecisionEventArgs();
            args.Options.Add(ResSignalSource.A2lTypeCcp);
            args.Options.Add(ResSignalSource.A2lTypeXcp);

            // Without the IO_A2L_SELECT_MODE option the user is asked; any unknown value is
            // handled like ALWAYS_ASK.
            string option = ImportOptions.PAR_ASM_ALWAYS_ASK;
            if (importOptions.ContainsKey(ImportOptions.IO_A2L_SELECT_MODE))
            {
                option = importOptions[ImportOptions.IO_A2L_SELECT_MODE];
            }

            switch (option)
            {
                case ImportOptions.PAR_ASM_PREFER_CCP:
                    args.Choice = ResSignalSource.A2lTypeCcp;
                    args.Decided = true;
                    break;
                case ImportOptions.PAR_ASM_PREFER_XCP:
                    args.Choice = ResSignalSource.A2lTypeXcp;
                    args.Decided = true;
                    break;
                case ImportOptions.PAR_ASM_ALWAYS_ASK:
                default:
                    // XCP is preselected but left undecided for the handler of the decision event.
                    args.Choice = ResSignalSource.A2lTypeXcp;
                    args.Decided = false;
                    break;
            }

            args.Message = string.Format(CultureInfo.CurrentUICulture, ResSignalSource.A2lMessageIfDataChoice, moduleName, ResSignalSource.A2lIfData);

            // UserEntscheidung im GUI abfragen.
            OnDecisionEvent(args);
            // A cancelled decision throws and aborts Load; modules added before this one remain in
            // the collections.
            if (args.Cancel)
            {
                throw new InvalidOperationException(Resources.UserAbort);
            }

            // Any choice other than the CCP text selects XCP.
            return args.Choice == ResSignalSource.A2lTypeCcp ? Protocol.Ccp : Protocol.Xcp;
        }

        /// <summary>
        /// Copies the MOD_PAR memory layouts; a missing MOD_PAR or memory list adds nothing.
        /// </summary>
        private static void AddMemorySegments(Module module, A2lData.Module a2lModule)
        {
            if (a2lModule.ModPar == null || a2lModule.ModPar.Memory == null)
            {
                return;
            }
            foreach (A2lData.MemoryLayout layout in a2lModule.ModPar.Memory)
            {
                // Address, size, program type and offsets come from every layout. Only the
                // MemorySegment variant also supplies name, type and attribute, and its name
                // doubles as the short name.
                var a2lSegment = layout as A2lData.MemorySegment;
                var segment = new MemorySegment();
                segment.Address = layout.Address;
                segment.Size = layout.Size;
                segment.ProgramType = (ProgramType)(int)layout.ProgramType;
                if (a2lSegment != null)
                {
                    segment.Name = a2lSegment.Name ?? string.Empty;
                    segment.ShortName = segment.Name;
                    segment.LongIdentifier = a2lSegment.LongIdentifier;
                    segment.MemoryType = (MemoryType)(int)a2lSegment.MemoryType;
                    segment.Attribute = (MemoryAttribute)(int)a2lSegment.Attribute;
                }
                // Offsets are copied up to the smaller of the parser's and the model's counts.
                for (int index = 0; index < A2lData.MemoryLayout.OffsetCount && index < MemorySegment.MaxOffsetSize; index++)
                {
                    segment.SetOffset(index, layout.GetOffset(index));
                }
                module.Memory.Add(segment);
            }
        }

        /// <summary>
        /// Creates the measurement class matching the module's protocol and fills it. ApplyBitMask
        /// runs after SignalType is set because it narrows that type's data size.
        /// </summary>
        private Measurement CreateMeasurement(A2lData.Module a2lModule, A2lData.Measurement a2lMeasurement, Protocol protocol, A2lData.ByteOrder defaultOrder)
        {
            Measurement measurement;
            switch (protocol)
            {
                case Protocol.Ccp:
                    measurement = new CcpVariable();
                    break;
                case Protocol.Xcp:
                    measurement = new XcpVariable();
                    break;
                default:
                    measurement = new Measurement();
                    break;
            }

            measurement.Name = a2lMeasurement.Name ?? string.Empty;
            measurement.Comment = a2lMeasurement.LongIdentifier ?? string.Empty;
            measurement.Address = (uint)a2lMeasurement.EcuAddress;
            measurement.AddressExtension = (uint)a2lMeasurement.EcuAddressExtension;
            measurement.ElementSize = GetElementSize(a2lMeasurement.DataType);
            // DataSize is in bits, e.g. a UWord gives ElementSize 2 and DataSize 16.
            measurement.SignalType = new SignalType(GetBaseType(a2lMeasurement.DataType)) { DataSize = (uint)measurement.ElementSize * 8 };

            // The array size is the product of all dimensions above 1, e.g. [3, 1, 4] gives 12. No
            // dimensions, or only 0 and 1, give 1.
            uint arraySize = 1;
            foreach (uint dimension in a2lMeasurement.ArraySize)
            {
                if (dimension > 1)
                {
                    arraySize *= dimension;
                }
            }
            measurement.ArraySize = arraySize;

            // The measurement's own byte order wins; None falls back to the module default.
            A2lData.ByteOrder order = a2lMeasurement.ByteOrder != A2lData.ByteOrder.None ? a2lMeasurement.ByteOrder : defaultOrder;
            measurement.ByteOrder = ToByteOrder(order);

            ApplyBitMask(measurement, a2lMeasurement);

            // The conversion refers to a COMPU_METHOD by name; an unknown name leaves unit, format
            // and function unset.
            A2lData.CompuMethod compuMethod = null;
            if (a2lMeasurement.Conversion != null)
            {
                a2lModule.CompuMethods.TryGetValue(a2lMeasurement.Conversion, out compuMethod);
            }
            if (compuMethod != null)
            {
                measurement.Unit = compuMethod.Unit ?? string.Empty;
                measurement.Format = compuMethod.Format;
                measurement.Function = CreateFunction(a2lModule, compuMethod, measurement);
            }
            // A FORMAT on the measurement overrides the one taken from the conversion method.
            if (!string.IsNullOrEmpty(a2lMeasurement.Format))
            {
                measurement.Format = a2lMeasurement.Format;
            }

            SetLimits(measurement, a2lMeasurement.LowerLimit, a2lMeasurement.UpperLimit);

            // IF_DATA blocks apply in order, so a later one overwrites values set by an earlier
            // one.
            foreach (A2lData.IfData ifData in a2lMeasurement.IFData)
            {
                var ccpData = ifData as A2lCcp.IfDataCcp;
                // A CCP KP_BLOB replaces the ECU address extension, but only for CCP variables.
                if (ccpData != null && ccpData.KPBlob != null && measurement is CcpVariable)
                {
                    measurement.AddressExtension = ccpData.KPBlob.AddressExtension;
                }
                var xcpData = ifData as A2lXcp.IfDataXcp;
                var variable = measurement as XcpVariable;
                if (xcpData != null && variable != null && xcpData.CommonParameters != null && xcpData.CommonParameters.DaqEvent != null)
                {
                    A2lXcp.XcpDaqEvent daqEvent = xcpData.CommonParameters.DaqEvent;
                    variable.Events = new Collection<uint>();
                    // Fixed events take the place of the available ones; with neither, the event
                    // list is empty.
                    foreach (uint number in daqEvent.FixedEvents ?? daqEvent.AvailableEvents ?? new Collection<uint>())
                    {
                        variable.Events.Add(number);
                    }
                    // The default event is the first DEFAULT_EVENT, else the first fixed event;
                    // otherwise DefaultEvent keeps its value.
                    if (daqEvent.DefaultEvents != null && daqEvent.DefaultEvents.Count > 0)
                    {
                        variable.DefaultEvent = daqEvent.DefaultEvents[0];
                    }
                    else if (daqEvent.FixedEvents != null && daqEvent.FixedEvents.Count > 0)
                    {
                        variable.DefaultEvent = daqEvent.FixedEvents[0];
                    }
                }
            }

            return measurement;
        }

        /// <summary>
        /// A BIT_MASK with one run of bits narrows the signal to those bits; any other mask is an error.
        /// </summary>
        private void ApplyBitMask(Measurement measurement, A2lData.Measurement a2lMeasurement)
        {
            // Works on the bits of the data size, capped at 32, e.g. 16 bits give all = 0xFFFF;
            // mask bits above that are dropped.
            uint bits = measurement.SignalType.DataSize;
            ulong all = bits >= 32 ? 0xFFFFFFFFUL : (1UL << (int)bits) - 1;
            ulong mask = a2lMeasurement.BitMask & all;
            // No mask, or one covering the whole width, leaves the signal unchanged.
            if (a2lMeasurement.BitMask == 0 || mask == all)
            {
                return;
            }

            // Shifts out the trailing zero bits to find the offset, e.g. 0x0F0 gives offset 4 and
            // leaves 0x0F.
            int offset = 0;
            while (mask != 0 && (mask & 1) == 0)
            {
                mask >>= 1;
                offset++;
            }
            // A single run of ones shares no bit with itself plus one: 0x0F & 0x10 is 0, but 0x05
            // & 0x06 is 4, which is an error. A mask whose bits all lie outside the width arrives
            // here as 0 and is an error too.
            if (mask == 0 || (mask & (mask + 1)) != 0)
            {
                RaiseError(ResSignalSource.A2lErrorBitMask, measurement.Name);
                return;
            }

            // Counts the remaining ones as the width, so 0x0F gives 4; with offset 4 the signal
            // then covers bits 4 to 7.
            uint width = 0;
            for (; mask != 0; mask >>= 1)
            {
                width++;
            }
            measurement.DataOffset = (uint)offset;
            measurement.SignalType.DataSize = width;
            var variable = measurement as XcpVariable;
            if (variable != null)
            {
                // XCP variables also keep the offset as a byte-sized bit offset.
                variable.BitOffset = (byte)offset;
            }
        }

        /// <summary>
        /// Any case that cannot be mapped, including unsupported conversion types, falls through to
        /// a new FactorOffset with its defaults.
        /// </summary>
        private IFunction CreateFunction(A2lData.Module a2lModule, A2lData.CompuMethod compuMethod, Measurement measurement)
        {
            switch (compuMethod.ConversionType)
            {
                case A2lData.ConversionType.Linear:
                    // COEFFS_LINEAR supplies factor and offset directly.
                    if (compuMethod.CoeffsLinear != null)
                    {
                        return new FactorOffset { Factor = compuMethod.CoeffsLinear.Factor, Offset = compuMethod.CoeffsLinear.Offset };
                    }
                    break;

                case A2lData.ConversionType.RationalFunction:
                    // ASAP2: internal = (a*x^2 + b*x + c) / (d*x^2 + e*x + f) of the physical x; linear when a, d, e are 0.
                    A2lData.Coeffs c = compuMethod.Coeffs;
                    // Solving the linear form for x gives x = (f/b)*internal - c/b, e.g. b = 2, c
                    // = 4, f = 1 give factor 0.5 and offset -2. b and f must be nonzero for this.
                    if (c != null && c.A == 0 && c.D == 0 && c.E == 0 && c.B != 0 && c.F != 0)
                    {
                        return new FactorOffset { Factor = c.F / c.B, Offset = -c.C / c.B };
                    }
                    break;

                case A2lData.ConversionType.Formula:
                    if (compuMethod.Formula != null && !string.IsNullOrEmpty(compuMethod.Formula.FormulaString))
                    {
                        try
                        {
                            // A formula rejected with ArgumentException is reported, and the
                            // default FactorOffset is used instead.
                            return new CommonFunction(compuMethod.Formula.FormulaString);
                        }
                        catch (ArgumentException)
                        {
                            RaiseError(ResSignalSource.ErrorParsingFormula, measurement.Name);
                        }
                    }
                    break;

                case A2lData.ConversionType.TabInterpolation:
                case A2lData.ConversionType.TabNoInterpolation:
                case A2lData.ConversionType.TabVerbal:
                    return CreateTable(a2lModule, compuMethod, measurement);
            }
            return new FactorOffset();
        }

        /// <summary>
        /// Resolves the COMPU_TAB reference. Numeric tables become a Table function. Verbal tables
        /// add texts to the measurement and return a default FactorOffset, as does an unknown
        /// reference.
        /// </summary>
        private static IFunction CreateTable(A2lData.Module a2lModule, A2lData.CompuMethod compuMethod, Measurement measurement)
        {
            A2lData.ICompuTab compuTab = null;
            if (compuMethod.CompuTab != null)
            {
                a2lModule.CompuTabs.TryGetValue(compuMethod.CompuTab, out compuTab);
            }

            var numeric = compuTab as A2lData.CompuTab;
            if (numeric != null)
            {
                var table = new Table();
                table.Interpolated = compuMethod.ConversionType == A2lData.ConversionType.TabInterpolation;
                // Pairs are taken up to the shorter of the two lists, so unmatched values are
                // dropped.
                for (int i = 0; i < numeric.InValue.Count && i < numeric.OutValue.Count; i++)
                {
                    table.Add(numeric.InValue[i], numeric.OutValue[i]);
                }
                return table;
            }

            // Verbal tables give the signal its texts; the raw value stays the value.
            var verbal = compuTab as A2lData.CompuVTab;
            if (verbal != null)
            {
                // Each single value becomes a range whose lower and upper bounds are the same.
                for (int i = 0; i < verbal.InValue.Count && i < verbal.OutVal.Count; i++)
                {
                    measurement.TextTable.Items.Add(new TextTable.TextTableItem
                    {
                        LwrBnd = verbal.InValue[i],
                        UprBnd = verbal.InValue[i],
                        Text = verbal.OutVal[i]
                    });
                }
            }
            var ranges = compuTab as A2lData.CompuVTabRange;
            if (ranges != null)
            {
                // Ranges use their own upper bounds, and the count is limited by the shortest of
                // the three lists.
                for (int i = 0; i < ranges.InValue.Count && i < ranges.InValUpper.Count && i < ranges.OutVal.Count; i++)
                {
                    measurement.TextTable.Items.Add(new TextTable.TextTableItem
                    {
                        LwrBnd = ranges.InValue[i],
                        UprBnd = ranges.InValUpper[i],
                        Text = ranges.OutVal[i]
                    });
                }
            }
            return new FactorOffset();
        }

        /// <summary>
        /// Unsigned limits are clamped at 0, e.g. -5 becomes 0. Integer limits are truncated toward
        /// zero by the cast, e.g. 2.7 becomes 2 and -2.7 becomes -2.
        /// </summary>
        private static void SetLimits(Measurement measurement, double lower, double upper)
        {
            VelmerixValueType valueType = measurement.ValueType;
            if (valueType.BaseType == BaseType.Integer)
            {
                valueType.Min = (long)lower;
                valueType.Max = (long)upper;
            }
            else if (valueType.BaseType == BaseType.Unsigned)
            {
                valueType.Min = (ulong)Math.Max(0, lower);
                valueType.Max = (ulong)Math.Max(0, upper);
            }
            else
            {
                valueType.Min = lower;
                valueType.Max = upper;
            }
        }

        /// <summary>
        /// Sizes in bytes; every type not listed, including ULong and Float, is 4.
        /// </summary>
        private static byte GetElementSize(A2lData.DataType type)
        {
            switch (type)
            {
                case A2lData.DataType.UByte:
                case A2lData.DataType.SByte:
                    return 1;
                case A2lData.DataType.UWord:
                case A2lData.DataType.SWord:
                    return 2;
                case A2lData.DataType.Double:
                    return 8;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// The three unsigned types map to Unsigned, Float and Double to themselves, and every
        /// other type to Signed.
        /// </summary>
        private static SignalBaseType GetBaseType(A2lData.DataType type)
        {
            switch (type)
            {
                case A2lData.DataType.UByte:
                case A2lData.DataType.UWord:
                case A2lData.DataType.ULong:
                    return SignalBaseType.Unsigned;
                case A2lData.DataType.Float:
                    return SignalBaseType.Float;
                case A2lData.DataType.Double:
                    return SignalBaseType.Double;
                default:
                    return SignalBaseType.Signed;
            }
        }
    }
}
