// Stands in for the native Rec09 content provider (de.velmerix.lib.UCFS.Rec09Lib.IRec09ContentProvider): it
// creates the Rec09 records and their parts (CAN ids, time intervals, signal types) by the name of the wrapper
// class they stand for. A record whose wrapper names a native class of its own (IRec09CounterRecord,
// IRec09TimeAdjustmentRecord) gets that class, any other one the generic IRec09Record.
using System;

namespace de.velmerix.lib.UCFS.Rec09Lib
{
    public class IRec09ContentProvider : IUCFSContentProvider
    {
        public const string Name = "IRec09ContentProvider";

        public IRec09ContentProvider()
            : base(Name)
        {
        }

        public override IUCFSContent CreateContent(string typeName)
        {
            return this.CreateRecord(typeName);
        }

        public IRec09Record CreateRecord(string typeName)
        {
            Type type = typeof(IRec09Record).Assembly.GetType(typeof(IRec09Record).Namespace + "." + typeName, false);
            if (type != null && typeof(IRec09Record).IsAssignableFrom(type))
            {
                return (IRec09Record)Activator.CreateInstance(type);
            }
            return new IRec09Record(typeName);
        }

        public IRec09CANID CreateCanId()
        {
            return new IRec09CANID();
        }

        public IRec09TimeInterval CreateTimeInterval()
        {
            return new IRec09TimeInterval();
        }

        public IRec09SignalType CreateSignalType(string typeName)
        {
            return new IRec09SignalType(typeName);
        }
    }
}
