// Stands in for the maker's CanDBLib (DE.Velmerix.UniConf.CanDBLib), which is not available here:
// reads a DBC file into messages per sending node and writes messages and attributes as a DBC file.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;

namespace DE.Velmerix.UniConf.CanDBLib
{
    /// <summary>Reads and writes Vector CAN database (DBC) files.</summary>
    public class CanDBLib
    {
        private const string NoNode = "Vector__XXX";
        private const string NewLine = "\r\n";

        /// <summary>Reads a DBC file.</summary>
        /// <param name="path">The DBC file.</param>
        /// <param name="globAttrib">The values of the global attributes (BA_ without object), by name.</param>
        /// <param name="globAttribDef">All attribute definitions with their defaults, by name.</param>
        /// <returns>The messages by the name of their sending node, sorted by name.</returns>
        /// <exception cref="ArgumentException">The text is no valid DBC.</exception>
        public SortedDictionary<string, List<CanDBMessage>> SortedRead(string path, out Dictionary<string, CanDBAttrib> globAttrib,
            out Dictionary<string, CanDBAttribDef> globAttribDef)
        {
            DbcContent content = DbcReader.Read(path);
            globAttrib = content.GlobAttrib;
            globAttribDef = content.AttribDefs;
            return BySender(content);
        }

        internal static SortedDictionary<string, List<CanDBMessage>> BySender(DbcContent content)
        {
            var nodes = new SortedDictionary<string, List<CanDBMessage>>(StringComparer.Ordinal);
            foreach (CanDBMessage msg in content.Messages)
            {
                if (!nodes.TryGetValue(msg.station.name, out List<CanDBMessage> list))
                {
                    list = new List<CanDBMessage>();
                    nodes.Add(msg.station.name, list);
                }
                list.Add(msg);
            }
            return nodes;
        }

        /// <summary>Writes messages with their signals, comments and attributes as a DBC file.</summary>
        /// <param name="file">The target file.</param>
        /// <param name="messages">The messages; their station names become the nodes.</param>
        /// <param name="globAttrib">Values of global attributes, or null.</param>
        /// <param name="globAttribDef">The attribute definitions, or null; only attribute values defined here are written.</param>
        public void Write(string file, Collection<CanDBMessage> messages, Dictionary<string, CanDBAttrib> globAttrib,
            Dictionary<string, CanDBAttribDef> globAttribDef)
        {
            var defs = globAttribDef ?? new Dictionary<string, CanDBAttribDef>();
            var sb = new StringBuilder();
            sb.Append("VERSION \"\"").Append(NewLine).Append(NewLine).Append(NewLine);
            sb.Append("NS_ :").Append(NewLine);
            foreach (string ns in new[] { "CM_", "BA_DEF_", "BA_", "BA_DEF_DEF_", "SIG_VALTYPE_" })
            {
                sb.Append('\t').Append(ns).Append(NewLine);
            }
            sb.Append(NewLine).Append("BS_:").Append(NewLine).Append(NewLine);

            var nodes = new List<string>();
            foreach (CanDBMessage msg in messages)
            {
                string node = msg.station?.name;
                if (!string.IsNullOrEmpty(node) && node != NoNode && !nodes.Contains(node))
                {
                    nodes.Add(node);
                }
            }
            sb.Append("BU_:");
            foreach (string node in nodes)
            {
                sb.Append(' ').Append(node);
            }
            sb.Append(NewLine).Append(NewLine);

            foreach (CanDBMessage msg in messages)
            {
                string node = string.IsNullOrEmpty(msg.station?.name) ? NoNode : msg.station.name;
                sb.Append(Format("BO_ {0} {1}: {2} {3}", msg.id, msg.name, msg.bytcnt, node)).Append(NewLine);
                foreach (CanDBSignal sig in msg.siglist ?? new List<CanDBSignal>())
                {
                    string mux = (sig.modeflag ? " m" + sig.mode.ToString(CultureInfo.InvariantCulture) : string.Empty) +
                                 (sig.ismode ? (sig.modeflag ? "M" : " M") : string.Empty);
                    sb.Append(Format(" SG_ {0}{1} : {2}|{3}@{4}{5} ({6},{7}) [{8}|{9}] {10} {11}", sig.name, mux, sig.bitstart,
                        sig.bitcount, sig.ismotorola ? "0" : "1", sig.issigned ? "-" : "+", sig.factor, sig.offset, sig.min, sig.max,
                        Quote(sig.unit), NoNode)).Append(NewLine);
                }
                sb.Append(NewLine);
            }
            sb.Append(NewLine);

            foreach (CanDBMessage msg in messages)
            {
                if (msg.comment != null)
                {
                    sb.Append(Format("CM_ BO_ {0} {1};", msg.id, Quote(msg.comment))).Append(NewLine);
                }
                foreach (CanDBSignal sig in msg.siglist ?? new List<CanDBSignal>())
                {
                    if (sig.comment != null)
                    {
                        sb.Append(Format("CM_ SG_ {0} {1} {2};", msg.id, sig.name, Quote(sig.comment))).Append(NewLine);
                    }
                }
            }

            foreach (CanDBAttribDef def in defs.Values)
            {
                sb.Append("BA_DEF_ ").Append(ObjRefText(def.objRef)).Append(Quote(def.name)).Append(' ');
                switch (def.attrType)
                {
                    case CanDBAttrType.CAN_DB_INT_ATTRIBUTE:
                    case CanDBAttrType.CAN_DB_HEX_ATTRIBUTE:
                    case CanDBAttrType.CAN_DB_FLOAT_ATTRIBUTE:
                        sb.Append(def.attrType == CanDBAttrType.CAN_DB_INT_ATTRIBUTE ? "INT"
                            : def.attrType == CanDBAttrType.CAN_DB_HEX_ATTRIBUTE ? "HEX" : "FLOAT");
                        sb.Append(' ').Append(ValueText(def.range?[0] ?? 0)).Append(' ').Append(ValueText(def.range?[1] ?? 0));
                        break;
                    case CanDBAttrType.CAN_DB_STRING_ATTRIBUTE:
                        sb.Append("STRING ");
                        break;
                    case CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE:
                        var names = new List<string>();
                        foreach (object name in def.range ?? new List<object>())
                        {
                            names.Add(Quote(Convert.ToString(name, CultureInfo.InvariantCulture)));
                        }
                        sb.Append("ENUM ").Append(string.Join(",", names));
                        break;
                }
                sb.Append(';').Append(NewLine);
            }
            foreach (CanDBAttribDef def in defs.Values)
            {
                if (def.def_value != null)
                {
                    sb.Append(Format("BA_DEF_DEF_ {0} {1};", Quote(def.name), ValueText(def.def_value))).Append(NewLine);
                }
            }
            foreach (CanDBAttrib attrib in globAttrib?.Values ?? (IEnumerable<CanDBAttrib>)Array.Empty<CanDBAttrib>())
            {
                if (defs.ContainsKey(attrib.name))
                {
                    sb.Append(Format("BA_ {0} {1};", Quote(attrib.name), ValueText(attrib.value))).Append(NewLine);
                }
            }
            foreach (CanDBMessage msg in messages)
            {
                foreach (CanDBAttrib attrib in msg.attr_list ?? new List<CanDBAttrib>())
                {
                    if (defs.ContainsKey(attrib.name))
                    {
                        sb.Append(Format("BA_ {0} BO_ {1} {2};", Quote(attrib.name), msg.id, ValueText(attrib.value))).Append(NewLine);
                    }
                }
            }

            foreach (CanDBMessage msg in messages)
            {
                foreach (CanDBSignal sig in msg.siglist ?? new List<CanDBSignal>())
                {
                    if (sig.val_type != CanDBSigVal.CAN_DB_VALTYPE_INTEGER)
                    {
                        sb.Append(Format("SIG_VALTYPE_ {0} {1} : {2};", msg.id, sig.name, (int)sig.val_type)).Append(NewLine);
                    }
                }
            }

            File.WriteAllText(file, sb.ToString(), new UTF8Encoding(false));
        }

        private static string ObjRefText(CanDBAttribObjRef objRef)
        {
            switch (objRef)
            {
                case CanDBAttribObjRef.CAN_DB_OBJ_NODE:
                    return "BU_ ";
                case CanDBAttribObjRef.CAN_DB_OBJ_MESSAGE:
                    return "BO_ ";
                case CanDBAttribObjRef.CAN_DB_OBJ_SIGNAL:
                    return "SG_ ";
                case CanDBAttribObjRef.CAN_DB_OBJ_ENVVAR:
                    return "EV_ ";
                default:
                    return string.Empty;
            }
        }

        private static string ValueText(object value)
        {
            return value is string s ? Quote(s) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
