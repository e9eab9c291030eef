// Stands in for the native Rec09 records (de.velmerix.lib.UCFS.Rec09Lib.IRec09Record and the two records the
// wrappers name natively, IRec09CounterRecord and IRec09TimeAdjustmentRecord). A record is a content whose
// fields the wrapper members get and set by name (UCFSObject.Get/Set); TimeStamp and MinFWVersion are common.
namespace de.velmerix.lib.UCFS.Rec09Lib
{
    public class IRec09Record : IUCFSContent
    {
        public IRec09Record()
            : this("IRec09Record")
        {
        }

        public IRec09Record(string typeName)
            : base(typeName)
        {
        }

        /// <summary>The record's time stamp (set as a copy).</summary>
        public IUCFSTimestamp TimeStamp
        {
            get { return this.Get<IUCFSTimestamp>(); }
            set { this.Set(value); }
        }

        /// <summary>The lowest firmware that reads the record; the stand-in knows of none (0) unless a record sets it.</summary>
        public int MinFWVersion
        {
            get { return this.Get<int>(); }
            set { this.Set(value); }
        }
    }

    public class IRec09CounterRecord : IRec09Record
    {
        public IRec09CounterRecord()
            : base("IRec09CounterRecord")
        {
        }
    }

    public class IRec09TimeAdjustmentRecord : IRec09Record
    {
        public IRec09TimeAdjustmentRecord()
            : base("IRec09TimeAdjustmentRecord")
        {
        }
    }
}
