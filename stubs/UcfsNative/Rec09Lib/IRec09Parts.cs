// Stands in for the native parts of Rec09 records: CAN id (de.velmerix.lib.UCFS.Rec09Lib.IRec09CANID), time
// interval (IRec09TimeInterval) and signal type (IRec09SignalType, whose type name tells the bit field, byte
// field and float kinds apart). Records hold copies of them as fields.
namespace de.velmerix.lib.UCFS.Rec09Lib
{
    public class IRec09CANID : UCFSObject
    {
        public IRec09CANID()
            : base("IRec09CanId")
        {
        }

        public uint Id
        {
            get { return this.Get<uint>(); }
            set { this.Set(value); }
        }
    }

    public class IRec09TimeInterval : UCFSObject
    {
        public IRec09TimeInterval()
            : base("IRec09TimeInterval")
        {
        }

        public long Interval
        {
            get { return this.Get<long>(); }
            set { this.Set(value); }
        }
    }

    public class IRec09SignalType : UCFSObject
    {
        public IRec09SignalType()
            : this("IRec09SignalType")
        {
        }

        public IRec09SignalType(string typeName)
            : base(typeName)
        {
        }
    }
}
