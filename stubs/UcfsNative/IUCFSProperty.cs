// Stands in for the native UCFS stream properties (de.velmerix.lib.UCFS.IUCFSProperty and its word, string, bool
// and time stamp kinds) and the native property key names. A stream holds its properties before its bytes.
using System.IO;

namespace de.velmerix.lib.UCFS
{
    public abstract class IUCFSProperty
    {
        public const string KeyDeviceType = "DeviceType";
        public const string KeyEncrypted = "Encrypted";
        public const string KeyEndOfData = "EndOfData";
        public const string KeyMinVersion = "MinVersion";
        public const string KeySequence = "Sequence";
        public const string KeySerialNumber = "SerialNumber";
        public const string KeyStartCounter = "StartCounter";
        public const string KeyStream = "Stream";
        public const string KeyTransactionComplete = "TransactionComplete";
        public const string KeyTransactionTime = "TransactionTime";
        public const string KeyUpdateDataDelete = "UpdateDataDelete";
        public const string KeyUpdateImmediately = "UpdateImmediately";
        public const string KeyUuid = "Uuid";
        public const string KeyVersion = "Version";
        public const string KeyVin = "Vin";

        private const byte KindWord = 1;
        private const byte KindString = 2;
        private const byte KindBool = 3;
        private const byte KindTimestamp = 4;

        public string Key { get; set; }

        public IUCFSProperty Copy()
        {
            return (IUCFSProperty)this.MemberwiseClone();
        }

        internal void WriteTo(BinaryWriter writer)
        {
            IUCFSWordProperty word = this as IUCFSWordProperty;
            IUCFSStringProperty text = this as IUCFSStringProperty;
            IUCFSBoolProperty flag = this as IUCFSBoolProperty;
            IUCFSTimestampProperty time = this as IUCFSTimestampProperty;
            writer.Write(word != null ? KindWord : text != null ? KindString : flag != null ? KindBool : KindTimestamp);
            writer.Write(this.Key ?? string.Empty);
            if (word != null)
            {
                writer.Write(word.Value);
            }
            else if (text != null)
            {
                writer.Write(text.Value ?? string.Empty);
            }
            else if (flag != null)
            {
                writer.Write(flag.Value);
            }
            else
            {
                writer.Write(time.Value);
            }
        }

        internal static IUCFSProperty ReadFrom(BinaryReader reader)
        {
            byte kind = reader.ReadByte();
            string key = reader.ReadString();
            switch (kind)
            {
                case KindWord: return new IUCFSWordProperty { Key = key, Value = reader.ReadInt32() };
                case KindString: return new IUCFSStringProperty { Key = key, Value = reader.ReadString() };
                case KindBool: return new IUCFSBoolProperty { Key = key, Value = reader.ReadBoolean() };
                case KindTimestamp: return new IUCFSTimestampProperty { Key = key, Value = reader.ReadInt64() };
                default: throw new UCFSException("Unknown property kind in stream: " + kind);
            }
        }
    }

    public class IUCFSWordProperty : IUCFSProperty
    {
        public int Value { get; set; }
    }

    public class IUCFSStringProperty : IUCFSProperty
    {
        public string Value { get; set; }
    }

    public class IUCFSBoolProperty : IUCFSProperty
    {
        public bool Value { get; set; }
    }

    public class IUCFSTimestampProperty : IUCFSProperty
    {
        public long Value { get; set; }
    }
}
