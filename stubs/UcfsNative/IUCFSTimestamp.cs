// Stands in for the native UCFS time stamp (de.velmerix.lib.UCFS.IUCFSTimestamp): a time in microseconds.
namespace de.velmerix.lib.UCFS
{
    public class IUCFSTimestamp : UCFSObject
    {
        public IUCFSTimestamp()
            : base("IUcfsTimeStamp")
        {
        }

        public long Time
        {
            get { return this.Get<long>(); }
            set { this.Set(value); }
        }
    }
}
