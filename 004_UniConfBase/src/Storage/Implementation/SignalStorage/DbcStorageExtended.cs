using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Storage.Events;
using DE.Velmerix.UniConf.CanDBLib.Extended;
using CanDBSymbol = DE.Velmerix.UniConf.CanDBLib.Extended.CanDBSymbol;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage
{
    /// <summary>Implements the interface for the VectorCAN format.
    /// You can load *.dbc files directly with this class.
    /// Read the Storage concept of UniConf and especially
    /// how to make new formats known by UniConf.</summary>
    public sealed class DbcStorageExtended : AbstractSignalSource, IDbcInterface
    {
        /// <summary><see cref="Version"/> contians only the version of the storage structure.</summary>
        private const ushort DefaultVersion = 256;

        /// <summary>The options for import.
        /// This field is filled after the <see cref="ImportOptionsEvent"/> event was raised.</summary>
        private Dictionary<string, string> importOptions;

        private const string DbcBs = "BS_";
        private const string DbcBu = "BU_";

        /// <summary>Defines the used method for identifying J1939 DBC files.</summary>
        private enum DbcJ1939Type { Vector, Type2 };

        private Dictionary<string, CanDBAttrib> globAttrib;
        private DbcJ1939Type dbcJ1939Type;
        private const string AttribJ1939VectorName = "ProtocolType";
        private const string AttribJ1939VectorVal = "J1939";
        private const string AttribJ1939Type2Name = "J1939PGN";
        /// <summary>The source type for this and inherited classes.
        /// Defines the text of the file-open dialog box.</summary>
        private const string SourceType = "Vector extended CAN-DB";

        /// <summary>The nodes (simialr to stations).
        /// This node stores the signals, key is the node name.</summary>
        private Dictionary<CanDBSymbol, List<CanDBMessage>> nodes;

        /// <summary>Indicates if the Imported File is a J1939 dbc.</summary>
        private bool isJ1939;
        /// <summary>Indicates if the J1939 messages are imported with wildcards.</summary>
        private bool useWildCards;

        /// <summary>New instance of class DbcStorageExtended.</summary>
        internal DbcStorageExtended()
        {
            SourceTypeString = SourceType;
        }

        /// <summary>Attempts to create a new storage object from the source path,
        /// if the file extension is (*.dbc).</summary>
        /// <param name="filePath">To test if this path is supported by this class.</param>
        internal DbcStorageExtended(string filePath) : this()
        {
            // Only the base check runs here, and the file content isn't read.
            if (base.CanHandle(filePath)) {
                Location = Current;
            }
        }

        /// <summary>Indicates at first (quickly) if the file is maybe supplied.
        /// At second reads the content of file to check if it is really a Vector extended CAN-DB file.</summary>
        /// <param name="filePath">The source path.</param>
        /// <returns>True, if the source is supplied as an object instance of the inherited class,
        /// false otherwise.</returns>
        public override bool CanHandle(string filePath)
        {
            base.CanHandle(filePath);

            if (!Current.IsFile) {
                nodes = null;
                if (Current != null) Debug.WriteLine("Can't handle " + Current.AbsolutePath);
                Current = null;
                return false;
            }

            var canDb = new DE.Velmerix.UniConf.CanDBLib.Extended.CanDBLib();

            try {
                var tmp = System.IO.File.ReadAllText(Current.LocalPath);
                // This is a cheap text check before parsing: the file must start with the DBC
                // version marker and contain both BS_ and BU_.
                if (tmp.StartsWith(ResSignalSource.DbcVersion, StringComparison.OrdinalIgnoreCase) &&
                    tmp.Contains(DbcBs) && tmp.Contains(DbcBu)) {
                    // ReadStations also refills globAttrib, which CheckJ1939Type reads during
                    // Load.
                    nodes = canDb.ReadStations(Current.LocalPath, ref globAttrib);
                    Version = new VelmerixVersion(DefaultVersion);
                } else {
                    nodes = null;
                    Debug.WriteLine($"Missing {DbcBs} or {DbcBu} in {Current.AbsolutePath} diff." +
                                    " Needs to be empty in Standard file." +
                                    " If it contains anything it's a Type2.");
                }
            } catch (Exception e)
            {
                // Any read or parse failure is reported as "can't handle" rather than thrown.
                nodes = null;
                Debug.WriteLine("Exception In " + System.Reflection.MethodBase.GetCurrentMethod()?.Name + System.Environment.NewLine
                                    + "Module: " + e.Source + System.Environment.NewLine
                                    + "Type: " + e.GetType() + System.Environment.NewLine
                                    + "Message: " + e.Message + System.Environment.NewLine
                                    + "StackTrace: " + System.Environment.NewLine
                                    + e.StackTrace + System.Environment.NewLine);
            }

            // Only a file with at least one node is accepted. Otherwise Current is cleared, so a
            // later Load throws.
            if (nodes != null && nodes.Count > 0) {
                SourcePath = Current.ToString();
                return true;
            }

            nodes = null;
            if (Current != null) Debug.WriteLine("Can't handle " + Current.AbsolutePath);
            Current = null;
            return false;
        }

        /// <summary>Loads the DBC file thats <see cref="CanHandle"/> returns true.
        /// During the load process all stores (signal store, calc params store)
        /// becomes part of this instance.</summary>
        /// <returns>Returns true if the load are ready, false otherwise.</returns>
        public override bool Load()
        {
            // Load requires a successful CanHandle first, which sets both Current and nodes.
            if ((Current == null) || (nodes == null)) {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
            }

            var importOptionsArg = new ImportOptionsEventArgs();
            OnImportOptionsEvent(importOptionsArg);
            // The options must be read before CheckJ1939Type, which looks up keys in them.
            importOptions = importOptionsArg.Options;

            // Clearing first keeps a repeated Load from duplicating devices.
            Devices.Clear();

            CheckJ1939Type();

            // One device is created per node, holding that node's messages.
            foreach (var node in nodes.Keys) {
                var device = CreateDevices(node.Name);
                Devices.Add(device);
                AddSignals(device, nodes[node]);
            }

            return true;
        }

        /// <summary>A device interface is not needed for these kind of devices.</summary>
        public override bool UseDeviceInterface => false;

        /// <summary>Frame Format (Serial or Parallel)</summary>
        public string FrameFormat => "";

        /// <summary>Bus type</summary>
        public string BusType => "CAN";

        /// <summary>CAN-FD Support</summary>
        public bool IsCanFd { get; set; }

        /// <summary>Creates a new CanFunction instance from the passed CAN-DB signal to
        /// make the function for calculation easy accessible during access (instead of using the class CalcParamStorage).</summary>
        /// <param name="signal">If it's NOT NULL the fuction becomes initialized with this signal.</param>
        /// <returns>The new function instance.</returns>
        private static IFunction CreateSignalFunction(CanDBSignal signal)
        {
            var ret = new FactorOffset {
                Factor = signal.Factor,
                Offset = signal.Offset
            };

            return ret;
        }

        private void AddSignals(IMeasureDevice device, List<CanDBMessage> list)
        {
            if ((device == null) || (list == null)) return;

            foreach (var message in list) {
                if (isJ1939) {
                    CanIdFromPgn(message);
                    // If CANid is not an extended MessageID (29 bit) ||
                    // CAN ID out of PGN range (29 bit) ||
                    // CAN data length is greater than the transport protocol maximum =>
                    // Do not import message in that case to Ucf.
                    if ((message.CanId < 0x80000001) ||
                        (message.CanId > 0x9FFFFFFF) ||
                        (message.ByteCount > 1792)) continue;
                    if (useWildCards) {
                        var destAddr = message.CanId & 0xFF;
                        // 61440 << 8 is 0xF00000, i.e. a PF byte of 240. Below it (PDU1) the
                        // second byte is the destination. At or above it (PDU2) there is none, and
                        // 255 stands in so that wildcard mode accepts it.
                        var pduFormat = ((message.CanId & 0x00FF0000) < (61440 << 8))
                                      ? ((message.CanId & 0x0000FF00) >> 8)
                                      : 255; // PDU2
                        // Wildcard mode keeps only messages whose lowest byte is 254 and whose
                        // destination is 254 or absent (PDU2).
                        if ((destAddr != 254) || ((pduFormat != 254) && (pduFormat != 255))) {
                            continue;
                        }
                    } else {
                        var destAddr = message.CanId & 0xFF;
                        // Here PDU2 maps to 0, so only a PDU1 destination of 254 can exclude the
                        // message.
                        var pduFormat = ((message.CanId & 0x00FF0000) < (61440 << 8))
                                      ? ((message.CanId & 0x0000FF00) >> 8)
                                      : 0; // PDU2
                        // Non-wildcard mode is the complement: any 254 in the lowest byte or the
                        // PDU1 destination drops the message.
                        if ((destAddr == 254) || (pduFormat == 254)) continue;
                    }
                } else {
                    // If CANid is extended MessageID (29 bit) ||
                    // CAN ID over generic limit ||
                    // CAN data length is greater than 64 bytes (8 bytes without CAN-FD) =>
                    // Do not import message in that case to Ucf
                    if (((message.CanId > 0x7FF) &&
                         (message.CanId < 0x80000001)) ||
                        (message.CanId > 0x9FFFFFFF) ||
                        (message.ByteCount > 64) ||
                        (!message.IsCanFD && (message.ByteCount > 8))) continue;
                }

                if (message.Signals == null) continue;
                AddSignal(device, message);
            }
        }

        private void CanIdFromPgn(CanDBMessage m)
        {
            // Only Type2 files carry the PGN in the id, so ids from Vector J1939 files are left
            // unchanged.
            if (!(isJ1939 && (dbcJ1939Type == DbcJ1939Type.Type2))) return;
            // Defaults apply when an attribute is missing or its value can't be cast to long. A
            // message without J1939PGSrc gets 254 in its lowest byte, so the non-wildcard filter
            // in AddSignals drops it.
            long source = 254;
            long destination = 254;
            long priority = 6;
            if (m.Attributes is {Count: > 0}) {
                foreach (var attribute in m.Attributes) {
                    try {
                        switch (attribute.Definition.Name) {
                            case "J1939PGSrc":
                                source = (long) attribute.Value.Value & 0xFF;
                                break;
                            case "J1939PGDest":
                                destination = (long) attribute.Value.Value & 0xFF;
                                break;
                            case "J1939PGPrio":
                                priority = (long) attribute.Value.Value & 0x7;
                                break;
                            case "J1939PGDp":
                                _ = (long) attribute.Value.Value;
                                break;
                            case "J1939PGR1":
                                _ = (long) attribute.Value.Value;
                                break;
                        }
                    } catch {
                        // can't do anything
                    }
                }
            }

            // Only the low 16 bits of the stored id are taken as the PGN, so any higher bits of
            // the original id are dropped.
            var pgn = (long) (m.CanId & 0xFFFF);
            // The bus id is rebuilt from the PGN as bit 31 (extended flag), priority << 26, PGN <<
            // 8 and the source byte. Example: priority 6, PGN 0xFEF1, source 0x00 gives 0x80000000
            // | 0x18000000 | 0x00FEF100 = 0x98FEF100. A destination is merged in only for PGNs
            // below 61440 (0xF000, PDU1).
            m.CanId = unchecked((uint) (0x80000000L | (priority << 26) | (pgn << 8) | source |
                                        (pgn < 61440 ? (destination << 8) : 0)));
        }

        private void AddSignal(IMeasureDevice device, CanDBMessage message)
        {
            var series = CreateCanMessage(message);
            // p is non-null only for J1939 messages, because CreateCanMessage builds a
            // ParameterGroup only then.
            var p = series as ParameterGroup; // to store the length
            foreach (var signal in message.Signals) {
                var parameter = CreateCanSignal(signal, message.IsCanFD);
                // Rejected signals are skipped entirely and never reach the device or the message.
                if (parameter == null) continue;
                device.AddSignal(parameter);
                parameter.MeasureDevice = device;
                if (p != null) {
                    var l = (signal.BitStart + signal.BitCount + 6) / 8;
                    // The length only grows, so it never drops below the ByteCount set in
                    // CreateCanMessage.
                    if (l > p.Length) {
                        p.Length = (uint) l;
                    }
                }

                // The link is set in both directions, so the signal and its message each know the
                // other.
                series.AddSignal(parameter);
                parameter.AddSeries(series);
            }
        }

        /// <summary>Creates the message object from the passed CAN-DB message.</summary>
        /// <param name="message">The CAN-DB message to make the series from.</param>
        /// <returns>The new <see cref="CanMessage"/> object.</returns>
        private ISeries CreateCanMessage(CanDBMessage message)
        {
            CanMessage ret = null;

            if (isJ1939) {
                // A J1939 message becomes a ParameterGroup whose Length starts at the declared
                // byte count.
                ret = new ParameterGroup { Length = message.ByteCount };
            } else {
                ret = new CanMessage();
            }

            ret.Comment = message.Comment;
            ret.MessageId = message.CanId;
            ret.Name = message.Name;
            ret.IsCanFd = message.IsCanFD;
            ret.BitrateSwitch = message.HasBrs;

            return ret;
        }

        /// <summary>Creates the signal object from the passed CAN-DB signal object.</summary>
        /// <param name="signal">The object to make the signal from.</param>
        /// <returns>The new <see cref="ISignal"/> object or null in case of an error.</returns>
        private ISignal CreateCanSignal(CanDBSignal signal, bool canFd)
        {
            var startBit = signal.BitStart;
            if (signal.IsMotorola)
                startBit = (ushort) ((((ushort) (startBit / 8)) * 8) +
                                     (((ushort) ((7 - (startBit % 8))))));

            CanSignal ret;
            if (isJ1939) {
                // 14336 bits equals the 1792-byte message limit in AddSignals. A signal that ends
                // beyond it, or whose offset within a 32-bit word plus its length exceeds 64 bits,
                // is rejected and returns null.
                if ((startBit + signal.BitCount > 14336) ||
                    (((startBit % 32) + signal.BitCount) > 64)) return null;
                ret = new Parameter();
            } else {
                // The frame limit is 512 bits (64 bytes) for CAN FD and 64 bits (8 bytes)
                // otherwise. Example: start 40 with 60 bits gives 40 % 32 + 60 = 68 > 64, so it is
                // rejected.
                if ((startBit + signal.BitCount > (canFd ? 512 : 64)) ||
                    (((startBit % 32) + signal.BitCount) > 64)) return null;
                ret = new CanSignal();
            }

            ret.IsMultiplexor = signal.IsMode;
            if (!(signal.Comment == null)) {
                ret.Comment = signal.Comment;
            }

            ret.DataOffset = startBit;
            ret.IsMotorola = signal.IsMotorola;

            // Set the function
            ret.Function = CreateSignalFunction(signal);
            // Set the name
            if (!(signal.Name == null)) {
                ret.Name = signal.Name;
            }

            // Set the unit
            if (!(signal.Unit == null)) {
                ret.Unit = signal.Unit;
            }

            // Multiplexer info
            ret.IsMultiplexed = signal.ModeFlag;
            if (signal.ModeFlag) {
                ret.MultiplexerValue = signal.Mode;
            }

            // Type
            ret.SignalType = new SignalType(CreateSignalType(signal))
                             {DataSize = signal.BitCount};
            // Min and Max are stored in the type that matches the base type. The casts from double
            // truncate any fractional part.
            if (ret.ValueType.BaseType == BaseType.Integer) {
                ret.ValueType.Min = (long) signal.Min;
                ret.ValueType.Max = (long) signal.Max;
            } else if (ret.ValueType.BaseType == BaseType.Unsigned) {
                ret.ValueType.Min = (ulong) signal.Min;
                ret.ValueType.Max = (ulong) signal.Max;
            } else {
                ret.ValueType.Max = signal.Max;
                ret.ValueType.Min = signal.Min;
            }

            ret.Format = string.Empty;
            return ret;
        }

        private static SignalBaseType CreateSignalType(CanDBSignal signal)
        {
            SignalBaseType ret;
            switch (signal.ValueType) {
                case CanDBSigVal.SIGNED:
                    // A SIGNED value type still maps to Unsigned when the signal isn't marked
                    // signed.
                    if (signal.IsSigned) {
                        ret = SignalBaseType.Signed;
                    } else {
                        ret = SignalBaseType.Unsigned;
                    }

                    break;
                case CanDBSigVal.IEEEFLOAT32BIT:
                    ret = SignalBaseType.Float;
                    break;
                case CanDBSigVal.IEEEFLOAT64BIT:
                    ret = SignalBaseType.Double;
                    break;
                default:
                    // Any other value type is treated as signed.
                    ret = SignalBaseType.Signed;
                    break;
            }

            return ret;
        }

        /// <summary>Checks if a dbfile is a J1939 standard dbc.
        /// We handle J1939 standard and the vector/peak ProtocolType
        /// attribute. If both are found the user is prompted as usual
        /// (which is the case for "normal" CAN messages also)</summary>
        private void CheckJ1939Type()
        {
            var isJ = false;
            var standardDbc = false;
            var doAsk = false;
            // The flags are reset here so a repeated Load doesn't keep the previous file's
            // decision.
            isJ1939 = false;
            useWildCards = false;
            dbcJ1939Type = DbcJ1939Type.Vector;
            if ((globAttrib != null) && (globAttrib.Count > 0)) {
                // ProtocolType is checked first. If it is present but not J1939, J1939PGN is never
                // examined.
                if (globAttrib.ContainsKey(AttribJ1939VectorName)) {
                    // Do determinte if the dbc contains a PG message
                    if (globAttrib[AttribJ1939VectorName].Value.Value is string {Length: >= 4} tmp
                        && tmp.StartsWith(AttribJ1939VectorVal, StringComparison.InvariantCultureIgnoreCase)) {
                        isJ = true;
                    }
                } else if (globAttrib.ContainsKey(AttribJ1939Type2Name)) {
                    // A Type2 file is recognised by the mere presence of the J1939PGN attribute,
                    // whatever its value.
                    isJ = true;
                    dbcJ1939Type = DbcJ1939Type.Type2;
                }
            }

            var ev = new DecisionEventArgs();
            ev.Options.Add(ResSignalSource.DbTypeStandard);
            ev.Options.Add(ResSignalSource.DbTypeJ1939);
            // importOptions must already be set. Load assigns it before calling this method.
            standardDbc = importOptions.ContainsKey("IO_DBC_J1939_SPECIAL");
            if (standardDbc) {
                ev.Options.Add(ResSignalSource.DbTypeJ1939NoAdd);
            }

            var selMode = "PAR_DSM_CONFIRM_J1939";
            if (importOptions.ContainsKey("IO_DBC_SELECT_MODE")) {
                selMode = importOptions["IO_DBC_SELECT_MODE"];
            }

            // Preselect the detected type. J1939 with the special option preselects wildcard
            // import and always asks.
            if (!isJ) {
                ev.Choice = ResSignalSource.DbTypeStandard;
            } else {
                if (!standardDbc) {
                    ev.Choice = ResSignalSource.DbTypeJ1939;
                } else {
                    ev.Choice = ResSignalSource.DbTypeJ1939NoAdd;
                    doAsk = true;
                }
            }

            // The default mode PAR_DSM_CONFIRM_J1939 asks only when J1939 was detected.
            // PAR_DSM_NO_J1939 replaces the preselection but keeps an earlier ask. PAR_DSM_AUTO
            // leaves everything as set above.
            switch (selMode) {
                case "PAR_DSM_ALWAYS_ASK":
                    doAsk = true;
                    break;
                case "PAR_DSM_NO_J1939":
                    ev.Choice = ResSignalSource.DbTypeStandard;
                    break;
                case "PAR_DSM_AUTO":
                    break;
                default:
                    if (isJ) {
                        doAsk = true;
                    }

                    break;
            }

            // Decided tells the handler whether the preselected Choice may be taken without asking
            // the user.
            ev.Decided = !doAsk;
            ev.Message = ResSignalSource.DbcMessageSelectUsage;
            OnDecisionEvent(ev);

            if (ev.Cancel) {
                // Cancelling aborts the whole Load with this exception.
                throw new InvalidOperationException(DE.Velmerix.UniConf.Base.Resources.UserAbort);
            }

            // Any choice other than the two J1939 options leaves standard CAN import.
            if (ev.Choice == ResSignalSource.DbTypeJ1939) {
                isJ1939 = true;
            } else if (ev.Choice == ResSignalSource.DbTypeJ1939NoAdd) {
                isJ1939 = true;
                useWildCards = true;
            }
        }

        /// <summary>Creates the devices object for the passed list of signals from a CAN-DB.
        /// All devices holds the CAN-nodes.</summary>
        /// <param name="name">The station name (interface name in a CAN-DB).</param>
        /// <returns>The device instance.</returns>
        private IMeasureDevice CreateDevices(string name)
        {
            var ret = new CanDevice {
                Name = name,
                Source = this
            };
            return ret;
        }
    }
}
