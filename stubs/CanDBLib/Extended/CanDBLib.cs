// Stands in for the maker's extended CanDBLib (DE.Velmerix.UniConf.CanDBLib.Extended), which is not available here:
// the same DBC reader as DE.Velmerix.UniConf.CanDBLib, giving its records as objects with properties.
using System.Collections.Generic;
using Plain = DE.Velmerix.UniConf.CanDBLib;

namespace DE.Velmerix.UniConf.CanDBLib.Extended
{
    /// <summary>Value type of a signal (SIG_VALTYPE_ 0, 1, 2).</summary>
    public enum CanDBSigVal
    {
        SIGNED = 0,
        IEEEFLOAT32BIT = 1,
        IEEEFLOAT64BIT = 2
    }

    /// <summary>A node of the database.</summary>
    public class CanDBSymbol
    {
        public string Name { get; set; }
    }

    /// <summary>An attribute definition (BA_DEF_).</summary>
    public class CanDBAttribDef
    {
        public string Name { get; set; }
    }

    /// <summary>An attribute value: integers as long, floats as double, strings and enum names as string.</summary>
    public class CanDBAttribValue
    {
        public object Value { get; set; }
    }

    /// <summary>An attribute (BA_) with its definition.</summary>
    public class CanDBAttrib
    {
        public CanDBAttribDef Definition { get; set; }

        public CanDBAttribValue Value { get; set; }
    }

    /// <summary>A signal of a message (SG_); BitStart is the start bit as written in the DBC.</summary>
    public class CanDBSignal
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Unit { get; set; }
        public ushort BitStart { get; set; }
        public ushort BitCount { get; set; }
        public bool IsSigned { get; set; }
        public bool IsMotorola { get; set; }
        public bool IsMode { get; set; }
        public bool ModeFlag { get; set; }
        public uint Mode { get; set; }
        public double Factor { get; set; }
        public double Offset { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public CanDBSigVal ValueType { get; set; }
    }

    /// <summary>A message (BO_); an extended id has bit 31 set.</summary>
    public class CanDBMessage
    {
        public uint CanId { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public ushort ByteCount { get; set; }
        public bool IsCanFD { get; set; }
        public bool HasBrs { get; set; }
        public List<CanDBSignal> Signals { get; set; }
        public List<CanDBAttrib> Attributes { get; set; }
    }

    /// <summary>Reads Vector CAN database (DBC) files.</summary>
    public class CanDBLib
    {
        /// <summary>Reads a DBC file.</summary>
        /// <param name="path">The DBC file.</param>
        /// <param name="globAttrib">Set to the values of the global attributes (BA_ without object), by name.</param>
        /// <returns>The messages of each sending node, the nodes sorted by name.</returns>
        /// <exception cref="System.ArgumentException">The text is no valid DBC.</exception>
        public Dictionary<CanDBSymbol, List<CanDBMessage>> ReadStations(string path, ref Dictionary<string, CanDBAttrib> globAttrib)
        {
            Plain.DbcContent content = Plain.DbcReader.Read(path);
            var defs = new Dictionary<string, CanDBAttribDef>();
            foreach (string name in content.AttribDefs.Keys)
            {
                defs[name] = new CanDBAttribDef() { Name = name };
            }

            globAttrib = new Dictionary<string, CanDBAttrib>();
            foreach (Plain.CanDBAttrib attrib in content.GlobAttrib.Values)
            {
                globAttrib[attrib.name] = ToAttrib(content, defs, attrib);
            }

            var stations = new Dictionary<CanDBSymbol, List<CanDBMessage>>();
            foreach (KeyValuePair<string, List<Plain.CanDBMessage>> node in Plain.CanDBLib.BySender(content))
            {
                var messages = new List<CanDBMessage>();
                foreach (Plain.CanDBMessage msg in node.Value)
                {
                    var message = new CanDBMessage()
                    {
                        CanId = msg.id,
                        Name = msg.name,
                        Comment = msg.comment,
                        ByteCount = msg.bytcnt,
                        IsCanFD = msg.can_fd,
                        HasBrs = msg.brs_fd,
                        Signals = new List<CanDBSignal>(),
                        Attributes = new List<CanDBAttrib>()
                    };
                    foreach (Plain.CanDBSignal sig in msg.siglist)
                    {
                        message.Signals.Add(new CanDBSignal()
                        {
                            Name = sig.name,
                            Comment = sig.comment,
                            Unit = sig.unit,
                            BitStart = sig.bitstart,
                            BitCount = sig.bitcount,
                            IsSigned = sig.issigned,
                            IsMotorola = sig.ismotorola,
                            IsMode = sig.ismode,
                            ModeFlag = sig.modeflag,
                            Mode = sig.mode,
                            Factor = sig.factor,
                            Offset = sig.offset,
                            Min = sig.min,
                            Max = sig.max,
                            ValueType = (CanDBSigVal)(int)sig.val_type
                        });
                    }
                    foreach (Plain.CanDBAttrib attrib in msg.attr_list)
                    {
                        message.Attributes.Add(ToAttrib(content, defs, attrib));
                    }
                    messages.Add(message);
                }
                stations.Add(new CanDBSymbol() { Name = node.Key }, messages);
            }
            return stations;
        }

        private static CanDBAttrib ToAttrib(Plain.DbcContent content, Dictionary<string, CanDBAttribDef> defs, Plain.CanDBAttrib attrib)
        {
            if (!defs.TryGetValue(attrib.name, out CanDBAttribDef def))
            {
                def = new CanDBAttribDef() { Name = attrib.name };
                defs[attrib.name] = def;
            }
            object value = attrib.value;
            if (attrib.attrType == Plain.CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE)
            {
                value = Plain.DbcContent.EnumName(content.AttribDefs[attrib.name], (int)value);
            }
            else if (value is int number)
            {
                value = (long)number;
            }
            return new CanDBAttrib() { Definition = def, Value = new CanDBAttribValue() { Value = value } };
        }
    }
}
