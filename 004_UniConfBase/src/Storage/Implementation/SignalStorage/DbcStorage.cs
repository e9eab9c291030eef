/*
 * Imports a Vector DBC file as measurement devices, CAN messages and signals. CanHandle checks
 * that the file starts with the DBC version keyword and contains the BS_ and BU_ sections, then
 * reads the messages grouped by node together with the global attributes; Load throws unless this
 * succeeded. Load asks event handlers for import options, decides in CheckJ1939Type whether the
 * file is treated as J1939, and reads the bus type, frame format and bitrate switch defaults in
 * AnalyseAttribs. It then builds one CanDevice per node and converts each message and signal,
 * skipping identifiers, lengths and bit ranges outside the limits of the chosen protocol.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Storage.Events;
using DE.Velmerix.UniConf.CanDBLib;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage
{
    /// <summary>
    /// This class represents a data source with user measurement data.
    /// </summary>
    public sealed class DbcStorage : AbstractSignalSource, IDbcInterface
    {
        /// <summary>
        /// Vector keeps message identifiers as read; Type2 means the identifier holds a PGN that
        /// CanIdFromPgn rebuilds into a full identifier from the J1939PG attributes.
        /// </summary>
        private enum DbcJ1939Type
        {
            Vector = 0,
            Type2 = 1
        }

        private const ushort DefaultVersion = 0x0100;
        /// <summary>
        /// DBC section keywords; CanHandle accepts the file only if the text contains both.
        /// </summary>
        private const string DbcBs = "BS_";
        private const string DbcBu = "BU_";

        private Dictionary<string, string> importOptions;
        private Dictionary<string, CanDBAttrib> globAttrib;
        private Dictionary<string, CanDBAttribDef> globAttribDef;
        /// <summary>
        /// Set by CheckJ1939Type on each Load and read by CanIdFromPgn.
        /// </summary>
        private DbcJ1939Type dbcJ1939Type;

        private const string AttribJ1939VectorName = "ProtocolType";
        private const string AttribJ1939VectorVal = "J1939";

        private const string AttribJ1939Type2Name = "J1939PGN";

        private const string FrameFormatFD = "CAN_FD";

        private const string SourceType = "Vector CAN-DB";

        private const string AttribBusType = "BusType";
        private const string DefaultBusType = "CAN";

        private string defaultBusType;

        private const string AttribVFrameFormat = "VFrameFormat";
        private const string DefaultVFrameFormat = "StandardCAN";

        private string defaultFrameFormat;

        public const string AttribBRS = "CANFD_BRS";

        private string defaultBRS;

        /// <summary>
        /// defines the Frame format, which is default.
        /// </summary>
        public string FrameFormat
        {
            get
            {
                // Returns StandardCAN until AnalyseAttribs has stored a value.
                return defaultFrameFormat ?? DefaultVFrameFormat;
            }
        }

        /// <summary>
        /// defines the BusType, which is default.
        /// </summary>
        public string BusType
        {
            get
            {
                // Returns CAN until AnalyseAttribs has stored a value.
                return defaultBusType ?? DefaultBusType;
            }
        }

        /// <summary>
        /// defines the "Flexible Data Rate", which is default.
        /// </summary>
        public bool IsCanFd { get; set; }

        /// <summary>
        /// Standard constructor of a <see cref="DbcStorage"/>.
        /// </summary>
        internal DbcStorage()
        {
            // Sets SourceTypeString, which the other constructor also gets through this().
            SourceTypeString = SourceType;
        }

        /// <summary>
        /// Constructs a CanStorage from a file.
        /// </summary>
        /// <param name="filePath">A string that represents the file path to create from.</param>
        internal DbcStorage(string filePath)
            : this()
        {
            // Check if file and Extension are valid.
            if (base.CanHandle(filePath))
            {
                // Only the base check runs here, so nodes stays null and Load throws until the
                // overriding CanHandle has been called.
                Location = Current;
            }
        }

        /// <summary>
        /// A CAN file is to be read on the "PC", so no device connection needed.
        /// </summary>
        public override bool UseDeviceInterface
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The binary has the same meaning as the CAN file.
        /// Regardless of what kind of file extension it has.
        /// This information is stored in the file.
        /// </summary>
        /// <returns>True if successful</returns>
        public override bool CanHandle(string filePath)
        {
            // base method sets also Current member.
            base.CanHandle(filePath);

            // Check if file and Extension are valid.
            if (!Current.IsFile)
            {
                // Clearing nodes and Current makes a later Load throw instead of importing stale
                // data.
                nodes = null;
                Current = null;
                return false;
            }

            bool res;

            var cdbl = new CanDBLib.CanDBLib();

            try
            {
                // The whole file is read as text for the header check before the library parses it
                // a second time.
                string content = File.ReadAllText(Current.LocalPath);
                if (content.StartsWith(ResSignalSource.DbcVersion, StringComparison.OrdinalIgnoreCase) &&
                    content.Contains(DbcBs) && content.Contains(DbcBu))
                {
                    // SortedRead also fills the global attribute tables used later by
                    // CheckJ1939Type and AnalyseAttribs; a file with no nodes is rejected.
                    nodes = cdbl.SortedRead(Current.LocalPath, out globAttrib, out globAttribDef);
                    res = nodes != null && (nodes.Count > 0);
                    Version = new VelmerixVersion(DefaultVersion);
                }
                else
                {
                    res = false;
                }
            }
            catch (ArgumentException)
            {
                // Each of these read or path failures turns into a plain false result instead of
                // an exception.
                res = false;
            }
            catch (IOException)
            {
                res = false;
            }
            catch (UnauthorizedAccessException)
            {
                res = false;
            }
            catch (System.Security.SecurityException)
            {
                res = false;
            }
            catch (NotSupportedException)
            {
                res = false;
            }

            // On failure the node table and location are reset; on success the location is kept as
            // SourcePath.
            if (!res)
            {
                nodes = null;
                Current = null;
            }
            else
            {
                // Store the file path.
                SourcePath = Current.ToString();
            }
            return res;
        }

        /// <summary>
        /// Messages grouped by node name; Load creates one device per key in sorted order.
        /// </summary>
        private SortedDictionary<string, List<CanDBMessage>> nodes;
        private bool isJ1939;
        private string[] arrVFrameAttrib;
        /// <summary>
        /// Set only for the J1939 wildcard choice; it reverses which source and destination
        /// addresses AddSignals keeps.
        /// </summary>
        private bool useWildCards = false;

        /// <summary>
        /// This methode imports the given CAN file.
        /// </summary>
        /// <returns>True on success.</returns>
        public override bool Load()
        {
            // CanHandle must have succeeded first, since it leaves both values set only on
            // success.
            if (Current == null || nodes == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
            }

            // Handlers supply the options dictionary that CheckJ1939Type reads, so it must not be
            // null.
            var ev = new ImportOptionsEventArgs();
            OnImportOptionsEvent(ev);
            importOptions = ev.Options;

            // Clearing first keeps a repeated Load from adding the devices twice.
            Devices.Clear();

            // The order is required: isJ1939 and IsCanFd must be set before AddSignals filters and
            // converts messages. Cancelling the decision throws here, and that is the only way
            // this method fails after the check above.
            CheckJ1939Type();
            AnalyseAttribs();

            foreach (string deviceName in nodes.Keys)
            {
                IMeasureDevice device = CreateDevices(deviceName);

                Devices.Add(device);
                // create signals for this device
                AddSignals(device, nodes[deviceName]);
            }

            return true;
        }

        /// <summary>
        /// Every imported signal gets a FactorOffset function, even when the factor is 1 and the
        /// offset 0.
        /// </summary>
        private static IFunction CreateSignalFunction(CanDBSignal signal)
        {
            var factors = new FactorOffset();

            factors.Factor = signal.factor;
            factors.Offset = signal.offset;
            return factors;
        }

        private void AddSignals(IMeasureDevice device, List<CanDBMessage> list)
        {
            var enumDevice = device;
            if (enumDevice == null || list == null)
            {
                return;
            }

            foreach (CanDBMessage cdbmsg in list)
            {
                var msg = cdbmsg;
                // An FD bus marks every message as FD, which raises the byte and bit limits
                // applied below.
                msg.can_fd |= IsCanFd;
                if (isJ1939)
                {
                    CanIdFromPgn(msg);
                    // J1939 messages must carry bit 31, the DBC marker for an extended identifier,
                    // stay in this range and have at most 1792 bytes.
                    if (msg.id < 0x8000_0001 || msg.id > 0x9FFF_FEFF || msg.bytcnt > 1792)
                    {
                        continue;
                    }
                    uint mask;
                    if (useWildCards)
                    {
                        //To be valid, the source address must be empty -> wildcard = 0xFF and mask = 0
                        var source = (msg.id & 0x000000FF);
                        // With a PDU format byte (bits 16–23) of 0xF0 or more the message has no
                        // destination, so 0xFF is used; otherwise the destination is the PDU
                        // specific byte (bits 8–15). For example, 0x98EAFEFE gives source 0xFE and
                        // destination 0xFE and is kept.
                        mask = ((msg.id & 0x00FF0000) >= 0x00F00000) ? 0xFF : ((msg.id & 0x0000FF00) >> 8);
                        if (source != 0xFE)
                        {
                            //Valid source need to be empty (not requested)
                            continue;
                        }
                        // Only destination 0xFE or 0xFF passes; 0x98EA21FE is skipped because its
                        // destination is 0x21.
                        if (mask != 0xFE) // mask = 0 -> no dest
                        {
                            if (mask != 0xFF)
                            {
                                //Target address may be empty (mask=0) or global (mask=0xFF). 
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // Outside wildcard mode a broadcast format gives 0, which can never equal
                        // 0xFE, so such messages are filtered only on their source.
                        var source = (msg.id & 0x000000FF);
                        //this is destination...
                        mask = ((msg.id & 0x00FF0000) >= 0x00F00000) ? 0x0 : ((msg.id & 0x0000FF00) >> 8);
                        //To be valid, the source address must not be empty -> no wildcard
                        if (source == 0xFE)
                        {
                            // For example, 0x98EA21FE is skipped because its source is 0xFE.
                            continue;
                        }
                        //To be valid, the destination address must not be empty -> no wildcard

                        if (mask == 0xFE)
                        {
                            continue;
                        }
                    }
                }
                else if ((msg.id > 0x7FF && msg.id < 0x8000_0001) || msg.id > 0x9FFF_FEFF || msg.bytcnt > 64)
                {
                    // Without J1939, identifiers from 0x800 to 0x80000000 (neither 11-bit nor
                    // flagged as extended), identifiers above the range and messages over 64 bytes
                    // are skipped; id 0x123 with 8 bytes passes, id 0x1000 does not.
                    continue;
                }
                else if (!msg.can_fd && msg.bytcnt > 8)
                {
                    // Classic frames carry at most 8 bytes.
                    continue;
                }
                if (msg.siglist != null)
                {
                    AddSignal(enumDevice, msg);
                }
            }
        }

        /// <summary>
        /// Rebuilds a full 29-bit identifier with bit 31 set from the PGN stored in the identifier,
        /// but only for Type2 J1939 files. It changes the message in place.
        /// </summary>
        private void CanIdFromPgn(CanDBMessage m)
        {
            if (!isJ1939 || dbcJ1939Type == DbcJ1939Type.Vector)
            {
                return;
            }
            // Source and destination default to 0xFE, priority to 6 and data page to 0 when no
            // attribute supplies them.
            const int DefaultValue = 0xFE;

            int pgnSrc = DefaultValue, pgnDest = DefaultValue, pgnPrio = 0x06, pgnDp = 0, pgnR1;
            if ((m.attr_list != null) && (m.attr_list.Count > 0))
            {
                foreach (var attrVal in m.attr_list)
                {
                    var val = attrVal.value;
                    // An attribute whose value does not cast to int is skipped and its default
                    // kept.
                    try
                    {
                        switch (attrVal.name)
                        {
                            case "J1939PGSrc":
                                pgnSrc = (int)val & 0xFF;
                                break;
                            case "J1939PGDest":
                                pgnDest = (int)val & 0xFF;
                                break;
                            case "J1939PGPrio":
                                pgnPrio = (int)val & 0x07;
                                break;
                            case "J1939PGDp":
                                pgnDp = (int)val;
                                break;
                            case "J1939PGR1":
                                pgnR1 = (int)val;
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            //At this point m.id contains the PGN
            int pgn = (int)(m.id & 0x3ffff) | ((pgnDp & 0x01) << 16);
            // Example: PGN 0xEA00, priority 6, source 0x21, destination 0x30 gives 0x80000000 |
            // 0x18000000 | 0xEA0000 | 0x3000 | 0x21 = 0x98EA3021. The destination is ORed in only
            // when the PDU format is below 0xF0.
            m.id = (uint)(Int32.MinValue | (pgnPrio << 26) | (pgn << 8) | pgnSrc | (((pgn & 0xffff) < 0xF000) ? pgnDest << 8 : 0));
        }

        private void AddSignal(IMeasureDevice device, CanDBMessage message)
        {
            // One series object is shared by all signals of the message, and each signal is linked
            // to it in both directions.
            var series = CreateCanMessage(message);
            var isJ1939Series = series is ParameterGroup;
            foreach (CanDBSignal signal in message.siglist)
            {
                // CreateCanSignal may change signal.bitstart for Motorola signals, so the length
                // below uses the converted start bit; signals rejected there return null and are
                // skipped.
                var sig = CreateCanSignal(signal, message.can_fd);
                if (sig != null)
                {
                    device.AddSignal(sig);
                    sig.MeasureDevice = device;
                    if (isJ1939Series)
                    {
                        //for dlc update
                        int dlc = (signal.bitstart + signal.bitcount + 6) / 8;
                        // A parameter group grows to fit its signals: start 56 with 8 bits gives
                        // (56 + 8 + 6) / 8 = 8 bytes.
                        if (dlc > ((ParameterGroup)series).Length)
                        {
                            ((ParameterGroup)series).Length = (uint)dlc;
                        }
                    }
                    series.AddSignal(sig);
                    sig.AddSeries(series);
                }
            }
        }

        private ISeries CreateCanMessage(CanDBMessage message)
        {
            CanMessage series = null;
            if (isJ1939)
            {
                // ParameterGroup is used as a CanMessage, so the shared properties below apply to
                // both kinds; only the group starts with the byte count as its length.
                series = new ParameterGroup();
                ((ParameterGroup)series).Length = message.bytcnt;
            }
            else
            {
                series = new CanMessage();
            }
            series.Comment = message.comment;
            series.MessageId = message.id;
            series.Name = message.name;
            series.IsCanFd = message.can_fd;
            series.BitrateSwitch = message.brs_fd;
            return series;
        }

        private ISignal CreateCanSignal(CanDBSignal signal, bool canFd)
        {
            // Motorola start bits are mirrored within their byte: 12 becomes 8 + (7 − 4) = 11, and
            // 7 becomes 0.
            if (signal.ismotorola)
            {
                // Eintrag im canSignal Dataoffset
                signal.bitstart = (ushort)(((signal.bitstart / 8) * 8) + (7 - (signal.bitstart % 8)));
            }

            CanSignal sig = null;

            if (isJ1939)
            {
                // A J1939 signal must end within 8 × 1792 bits, and its offset within a 32-bit
                // word plus its size must not exceed 64.
                if (signal.bitstart + signal.bitcount > (8 * 1792) || ((signal.bitstart % 32) + signal.bitcount) > 64)
                {
                    return null;
                }
                sig = new Parameter();
            }
            else
            {
                // Other signals must end within 512 bits for FD or 64 for classic frames; start 60
                // with 8 bits in a classic frame gives 68 and is rejected.
                if (signal.bitstart + signal.bitcount > (canFd ? 512 : 64) || ((signal.bitstart % 32) + signal.bitcount) > 64)
                {
                    return null;
                }
                sig = new CanSignal();
            }
            sig.IsMultiplexor = signal.ismode;
            if (signal.comment != null)
            {
                sig.Comment = signal.comment;
            }
            sig.DataOffset = signal.bitstart;
            sig.IsMotorola = signal.ismotorola;
            sig.Function = CreateSignalFunction(signal);
            if (signal.name != null)
            {
                sig.Name = signal.name;
            }
            if (signal.unit != null)
            {
                sig.Unit = signal.unit;
            }
            sig.IsMultiplexed = signal.modeflag;
            // The multiplexer value is copied only for signals flagged as multiplexed.
            if (signal.modeflag)
            {
                sig.MultiplexerValue = signal.mode;
            }
            sig.SignalType = new SignalType(CreateSignalType(signal)) { DataSize = signal.bitcount };
            // The range casts follow the signal's value type, so integer ranges are stored as
            // integers.
            if (sig.ValueType.BaseType == BaseType.Integer)
            {
                sig.ValueType.Min = ((Int64)(signal.min));
                sig.ValueType.Max = ((Int64)(signal.max));
            }
            else if (sig.ValueType.BaseType == BaseType.Unsigned)
            {
                sig.ValueType.Min = ((UInt64)(signal.min));
                sig.ValueType.Max = ((UInt64)(signal.max));
            }
            else
            {
                sig.ValueType.Max = (Double)(signal.max);
                sig.ValueType.Min = (Double)(signal.min);
            }
            sig.Format = string.Empty;
            return sig;
        }

        private static SignalBaseType CreateSignalType(CanDBSignal signal)
        {
            switch (signal.val_type)
            {
                case CanDBSigVal.CAN_DB_VALTYPE_DOUBLE:
                    return SignalBaseType.Double;
                case CanDBSigVal.CAN_DB_VALTYPE_FLOAT:
                    return SignalBaseType.Float;
                case CanDBSigVal.CAN_DB_VALTYPE_INTEGER:
                    return signal.issigned ? SignalBaseType.Signed : SignalBaseType.Unsigned;
                default:
                    // Value types that are not recognised are imported as signed.
                    return SignalBaseType.Signed;
            }
        }

        /// <summary>
        /// Reads the defaults for bus type, frame format and bitrate switch from the global
        /// attribute definitions, letting global values override the bus type and bitrate switch.
        /// Missing or empty entries fall back to CAN, StandardCAN and "0".
        /// </summary>
        private void AnalyseAttribs()
        {
            // Bustype
            arrVFrameAttrib = null;
            if (globAttribDef == null)
            {
                return;
            }
            string defValue = null;
            if (globAttribDef.ContainsKey(AttribBusType))
            {
                defValue = globAttribDef[AttribBusType].def_value as string ?? string.Empty;
                if (globAttrib?.ContainsKey(AttribBusType) ?? false)
                {
                    // A value set for the whole file wins over the definition's default.
                    defValue = globAttrib[AttribBusType].value as string ?? string.Empty;
                }
            }
            // diesen Eintrag gibt es nicht, also abfangen.
            if (string.IsNullOrEmpty(defValue))
            {
                defValue = DefaultBusType;
            }

            defaultBusType = defValue;
            // Only the exact string "CAN FD" turns on FD for all messages.
            IsCanFd = defaultBusType == "CAN FD";

            // FrameFormat
            defValue = null;
            if (globAttribDef.ContainsKey(AttribVFrameFormat))
            {
                var vframe = globAttribDef[AttribVFrameFormat];
                defValue = vframe.def_value as string ?? string.Empty;
                // Copies the frame format range names in order; entries that are not strings
                // become empty strings.
                arrVFrameAttrib = new string[((List<object>)vframe.range).Count];
                int index = 0;
                foreach (object atrVal in (List<object>)vframe.range)
                {
                    arrVFrameAttrib[index++] = atrVal as string ?? string.Empty;
                }
            }
            // diesen Eintrag gibt es nicht, also abfangen.
            if (string.IsNullOrEmpty(defValue))
            {
                defValue = DefaultVFrameFormat;
            }

            defaultFrameFormat = defValue;

            // Bitrate switch
            defValue = null;
            if (globAttribDef.ContainsKey(AttribBRS))
            {
                defValue = globAttribDef[AttribBRS].def_value as string ?? string.Empty;
                if (globAttrib?.ContainsKey(AttribBRS) ?? false)
                {
                    defValue = globAttrib[AttribBRS].value as string ?? string.Empty;
                }
            }
            // diesen Eintrag gibt es nicht, also abfangen.
            if (string.IsNullOrEmpty(defValue))
            {
                // Without the attribute, the bitrate switch defaults to "0".
                defValue = "0";
            }
            defaultBRS = defValue;
        }

        /// <summary>
        /// Detects J1939 from the global attributes, preselects a choice, lets the import options
        /// and a decision event confirm it, and sets isJ1939 and useWildCards.
        /// </summary>
        private void CheckJ1939Type()
        {
            bool isVector = false;
            bool isT2Used = false;
            bool isDeLie = false;

            isJ1939 = false;
            useWildCards = false;

            // Ermittele JE Type anhand der Attribute
            dbcJ1939Type = DbcJ1939Type.Vector;

            if (globAttrib != null && globAttrib.Count > 0)
            {
                // A ProtocolType starting with J1939 (ignoring case) marks the file as J1939 with
                // the Vector identifier layout. J1939PGN is checked only when ProtocolType is
                // absent.
                if (globAttrib.ContainsKey(AttribJ1939VectorName))
                {
                    string val = globAttrib[AttribJ1939VectorName].value as string;
                    if (val != null && val.StartsWith(AttribJ1939VectorVal, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isVector = true;
                    }
                }
                else if (globAttrib.ContainsKey(AttribJ1939Type2Name))
                {
                    isVector = true;
                    dbcJ1939Type = DbcJ1939Type.Type2;
                }
            }

            // Im Importassistent wurde bereits eine Einstellung vorgenommen (Keine J1939 Ansprache, Immer ansprechen oder Fall-Unterscheidung).
            var args = new DecisionEventArgs();
            // The third choice is offered only when the import option IO_DBC_J1939_SPECIAL is
            // present.
            args.Options.Add(ResSignalSource.DbTypeStandard);
            args.Options.Add(ResSignalSource.DbTypeJ1939);
            isT2Used = importOptions.ContainsKey("IO_DBC_J1939_SPECIAL");
            if (isT2Used)
            {
                args.Options.Add(ResSignalSource.DbTypeJ1939NoAdd);
            }

            string option = "PAR_DSM_CONFIRM_J1939";
            // Without a selection mode option, the mode defaults to PAR_DSM_CONFIRM_J1939.
            if (importOptions.ContainsKey("IO_DBC_SELECT_MODE"))
            {
                option = importOptions["IO_DBC_SELECT_MODE"];
            }

            // Standartoption Standard bzw. J1939
            if (!isVector)
            {
                // The preselection is Standard without detection, J1939 when detected, and the
                // wildcard choice when detected with the special option, which also forces the
                // question to be shown.
                args.Choice = ResSignalSource.DbTypeStandard;
            }
            else if (!isT2Used)
            {
                args.Choice = ResSignalSource.DbTypeJ1939;
            }
            else
            {
                args.Choice = ResSignalSource.DbTypeJ1939NoAdd;
                isDeLie = true;
            }

            // Einstellung auswerten
            switch (option)
            {
                // ALWAYS_ASK always shows the question; NO_J1939 presets Standard; AUTO keeps the
                // preselection; the confirm mode and unknown modes ask only when J1939 was
                // detected.
                case "PAR_DSM_ALWAYS_ASK":
                    isDeLie = true;
                    break;
                case "PAR_DSM_NO_J1939":
                    args.Choice = ResSignalSource.DbTypeStandard;
                    break;
                case "PAR_DSM_AUTO":
                    break;
                case "PAR_DSM_CONFIRM_J1939":
                default:
                    if (isVector)
                    {
                        isDeLie = true;
                    }
                    break;
            }

            // Decided is false whenever the user has to confirm; for example, a J1939 file in AUTO
            // mode without the special option is decided as J1939 without asking.
            args.Decided = !isDeLie;

            args.Message = ResSignalSource.DbcMessageSelectUsage;

            // UserEntscheidung im GUI abfragen.
            OnDecisionEvent(args);
            // A cancelled decision aborts the whole Load.
            if (args.Cancel)
            {
                throw new InvalidOperationException(Resources.UserAbort);
            }

            // Any choice other than the two J1939 ones leaves both flags false from the start of
            // this method.
            if (args.Choice == ResSignalSource.DbTypeJ1939)
            {
                isJ1939 = true;
            }
            else if (args.Choice == ResSignalSource.DbTypeJ1939NoAdd)
            {
                isJ1939 = true;
                useWildCards = true;
            }
        }

        /// <summary>
        /// Creates one device per DBC node, named after the node and linked back to this source.
        /// </summary>
        private IMeasureDevice CreateDevices(string name)
        {
            var d = new CanDevice();
            d.Name = name;
            d.Source = this;
            return d;
        }
    }
}
