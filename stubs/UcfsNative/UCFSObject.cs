// Stands in for the data members of the native UCFS and Rec09 objects (contents, records, time stamps, CAN ids,
// time intervals, signal types). An object is a type name (the name of the wrapper class it stands for, e.g.
// "IRec09MasterRecord") and a set of named fields; it writes itself and reads itself back. The layout is this
// stand-in's own: files written with it round-trip inside this code, a real logger cannot read them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;

namespace de.velmerix.lib.UCFS
{
    public abstract class UCFSObject
    {
        private enum Tag : byte
        {
            Bool = 1,
            Byte,
            SByte,
            Int16,
            UInt16,
            Int32,
            UInt32,
            Int64,
            UInt64,
            Single,
            Double,
            String,
            Guid,
            Bytes,
            Int16s,
            UInt16s,
            Int32s,
            Int16Arrays,
            Object,
        }

        private SortedDictionary<string, object> fields = new SortedDictionary<string, object>(StringComparer.Ordinal);

        protected UCFSObject(string typeName)
        {
            this.TypeName = typeName;
        }

        /// <summary>Name of the type the object stands for; the wrappers choose their class by it.</summary>
        public string TypeName { get; private set; }

        /// <summary>Gets a field (default when never set). Called from a property, the name is the property's.</summary>
        public T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            if (!this.fields.TryGetValue(name, out value))
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
            {
                return (T)Enum.ToObject(target, value);
            }
            return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets a field to a copy of the value (objects and arrays are copied, enums kept as numbers); null removes it.
        /// Called from a property, the name is the property's.
        /// </summary>
        public void Set<T>(T value, [CallerMemberName] string name = null)
        {
            object stored = value;
            if (stored == null)
            {
                this.fields.Remove(name);
                return;
            }
            if (stored is Enum)
            {
                stored = Convert.ToInt64(stored, CultureInfo.InvariantCulture);
            }
            this.fields[name] = Copy(stored);
        }

        /// <summary>Gets the stored object itself (changes to it change this object), storing a new one first if there is none.</summary>
        public T GetOrAdd<T>(Func<T> create, [CallerMemberName] string name = null) where T : UCFSObject
        {
            object value;
            if (!this.fields.TryGetValue(name, out value))
            {
                value = create();
                this.fields[name] = value;
            }
            return (T)value;
        }

        public virtual UCFSObject Clone()
        {
            UCFSObject copy = (UCFSObject)this.MemberwiseClone();
            copy.fields = new SortedDictionary<string, object>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, object> field in this.fields)
            {
                copy.fields[field.Key] = Copy(field.Value);
            }
            return copy;
        }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(this.GetType().FullName);
            writer.Write(this.TypeName);
            writer.Write(this.fields.Count);
            foreach (KeyValuePair<string, object> field in this.fields)
            {
                writer.Write(field.Key);
                WriteValue(writer, field.Value);
            }
        }

        public static UCFSObject ReadFrom(BinaryReader reader)
        {
            string className = reader.ReadString();
            Type type = typeof(UCFSObject).Assembly.GetType(className, false);
            if (type == null || type.IsAbstract || !typeof(UCFSObject).IsAssignableFrom(type))
            {
                throw new UCFSException("Unknown object type in stream: " + className);
            }
            UCFSObject result = (UCFSObject)Activator.CreateInstance(type, true);
            result.TypeName = reader.ReadString();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                result.fields[name] = ReadValue(reader);
            }
            return result;
        }

        private static object Copy(object value)
        {
            UCFSObject obj = value as UCFSObject;
            if (obj != null)
            {
                return obj.Clone();
            }
            short[][] arrays = value as short[][];
            if (arrays != null)
            {
                short[][] copy = new short[arrays.Length][];
                for (int i = 0; i < arrays.Length; i++)
                {
                    copy[i] = arrays[i] == null ? null : (short[])arrays[i].Clone();
                }
                return copy;
            }
            Array array = value as Array;
            if (array != null)
            {
                return array.Clone();
            }
            return value;
        }

        private static void WriteValue(BinaryWriter writer, object value)
        {
            switch (value)
            {
                case bool v: writer.Write((byte)Tag.Bool); writer.Write(v); break;
                case byte v: writer.Write((byte)Tag.Byte); writer.Write(v); break;
                case sbyte v: writer.Write((byte)Tag.SByte); writer.Write(v); break;
                case short v: writer.Write((byte)Tag.Int16); writer.Write(v); break;
                case ushort v: writer.Write((byte)Tag.UInt16); writer.Write(v); break;
                case int v: writer.Write((byte)Tag.Int32); writer.Write(v); break;
                case uint v: writer.Write((byte)Tag.UInt32); writer.Write(v); break;
                case long v: writer.Write((byte)Tag.Int64); writer.Write(v); break;
                case ulong v: writer.Write((byte)Tag.UInt64); writer.Write(v); break;
                case float v: writer.Write((byte)Tag.Single); writer.Write(v); break;
                case double v: writer.Write((byte)Tag.Double); writer.Write(v); break;
                case string v: writer.Write((byte)Tag.String); writer.Write(v); break;
                case Guid v: writer.Write((byte)Tag.Guid); writer.Write(v.ToByteArray()); break;
                case byte[] v: writer.Write((byte)Tag.Bytes); writer.Write(v.Length); writer.Write(v); break;
                case short[] v: writer.Write((byte)Tag.Int16s); writer.Write(v.Length); foreach (short x in v) writer.Write(x); break;
                case ushort[] v: writer.Write((byte)Tag.UInt16s); writer.Write(v.Length); foreach (ushort x in v) writer.Write(x); break;
                case int[] v: writer.Write((byte)Tag.Int32s); writer.Write(v.Length); foreach (int x in v) writer.Write(x); break;
                case short[][] v:
                    writer.Write((byte)Tag.Int16Arrays);
                    writer.Write(v.Length);
                    foreach (short[] row in v)
                    {
                        writer.Write(row == null ? -1 : row.Length);
                        if (row != null)
                        {
                            foreach (short x in row) writer.Write(x);
                        }
                    }
                    break;
                case UCFSObject v: writer.Write((byte)Tag.Object); v.WriteTo(writer); break;
                default: throw new UCFSException("Field type not supported: " + value.GetType().FullName);
            }
        }

        private static object ReadValue(BinaryReader reader)
        {
            Tag tag = (Tag)reader.ReadByte();
            switch (tag)
            {
                case Tag.Bool: return reader.ReadBoolean();
                case Tag.Byte: return reader.ReadByte();
                case Tag.SByte: return reader.ReadSByte();
                case Tag.Int16: return reader.ReadInt16();
                case Tag.UInt16: return reader.ReadUInt16();
                case Tag.Int32: return reader.ReadInt32();
                case Tag.UInt32: return reader.ReadUInt32();
                case Tag.Int64: return reader.ReadInt64();
                case Tag.UInt64: return reader.ReadUInt64();
                case Tag.Single: return reader.ReadSingle();
                case Tag.Double: return reader.ReadDouble();
                case Tag.String: return reader.ReadString();
                case Tag.Guid: return new Guid(reader.ReadBytes(16));
                case Tag.Bytes: return reader.ReadBytes(reader.ReadInt32());
                case Tag.Int16s:
                    {
                        short[] v = new short[reader.ReadInt32()];
                        for (int i = 0; i < v.Length; i++) v[i] = reader.ReadInt16();
                        return v;
                    }
                case Tag.UInt16s:
                    {
                        ushort[] v = new ushort[reader.ReadInt32()];
                        for (int i = 0; i < v.Length; i++) v[i] = reader.ReadUInt16();
                        return v;
                    }
                case Tag.Int32s:
                    {
                        int[] v = new int[reader.ReadInt32()];
                        for (int i = 0; i < v.Length; i++) v[i] = reader.ReadInt32();
                        return v;
                    }
                case Tag.Int16Arrays:
                    {
                        short[][] v = new short[reader.ReadInt32()][];
                        for (int i = 0; i < v.Length; i++)
                        {
                            int length = reader.ReadInt32();
                            if (length >= 0)
                            {
                                v[i] = new short[length];
                                for (int j = 0; j < length; j++) v[i][j] = reader.ReadInt16();
                            }
                        }
                        return v;
                    }
                case Tag.Object: return ReadFrom(reader);
                default: throw new UCFSException("Unknown field tag in stream: " + (byte)tag);
            }
        }
    }
}
