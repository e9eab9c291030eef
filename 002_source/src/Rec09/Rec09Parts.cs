/*
 * Adds native-backed members to partial wrapper classes of UCFS records. Each wrapper keeps the
 * native object it was built with in a field, and most of its properties forward their get and set
 * to that object. The cleanup methods only drop the reference. The counter and time adjustment
 * records receive their native record through the constructor, which also passes it to the base
 * class. The time adjustment record sets its two drift limits in one call.
 */
using System;
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public partial class IRec09CounterRecord
    {
        internal IRec09CounterRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09CounterRecord counter)
            : base(counter)
        {
            // The same native record given to the base constructor is also kept here with its own
            // type, so the members of this part use it without a cast.
            this.counter = counter;
        }

        private void __dtor()
        {
            if (this.counter != null)
            {
                // Only the managed reference is dropped; nothing here closes or frees the native
                // record.
                this.counter = null;
            }
        }
    }

    public partial class IRec09TimeAdjustmentRecord
    {
        internal IRec09TimeAdjustmentRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09TimeAdjustmentRecord timeAdj)
            : base(timeAdj)
        {
            this.timeAdj = timeAdj;
        }

        /// <summary>
        /// These accessors call Get or Set with the value alone and pass no field name, so which
        /// field is read or written is decided inside those calls.
        /// </summary>
        public uint Flags { get { return this.timeAdj.Get<uint>(); } set { this.timeAdj.Set(value); } }
        /// <summary>
        /// Message identifier and signal format go through the GetCanId/SetCanId and
        /// GetSignalType/SetSignalType helpers instead of calling the native record directly.
        /// </summary>
        public IRec09CanId MsgIdentifier { get { return this.GetCanId(); } set { this.SetCanId(value); } }
        public int MsgSource { get { return this.timeAdj.Get<int>(); } set { this.timeAdj.Set(value); } }
        public int TriggerNumber { get { return this.timeAdj.Get<int>(); } set { this.timeAdj.Set(value); } }
        public string NtpName { get { return this.timeAdj.Get<string>(); } set { this.timeAdj.Set(value); } }
        public IRec09BitFieldSignalType SignalFormat { get { return this.GetSignalType<IRec09BitFieldSignalType>(); } set { this.SetSignalType(value); } }
        public IRec09TATimeEmitter TimeEmitter { get { return this.timeAdj.Get<IRec09TATimeEmitter>(); } set { this.timeAdj.Set(value); } }
        public IRec09TATimeFormat TimeFormat { get { return this.timeAdj.Get<IRec09TATimeFormat>(); } set { this.timeAdj.Set(value); } }
        public IRec09TATimeUnit TimeUnit { get { return this.timeAdj.Get<IRec09TATimeUnit>(); } set { this.timeAdj.Set(value); } }
        /// <summary>
        /// Unlike the property accessors, both values are stored under explicit field names, the
        /// RTC limit first and then the system limit, as two separate Set calls.
        /// </summary>
        public void SetMaxDrift(int rtcMaxDrift, int systemMaxDrift)
        {
            this.timeAdj.Set(rtcMaxDrift, "RtcMaxDrift");
            this.timeAdj.Set(systemMaxDrift, "SystemMaxDrift");
        }

        private void __dtor()
        {
            if (this.timeAdj != null)
            {
                this.timeAdj = null;
            }
        }
    }

    public partial class IRec09TimeInterval
    {
        /// <summary>
        /// Gets or sets the interval.
        /// </summary>
        public long Interval
        {
            get
            {
                // Reads and writes pass straight to the native interval with no range check here.
                return this.interval.Interval;
            }
            set
            {
                this.interval.Interval = value;
            }
        }

        private void __CleanupPrivate()
        {
            if (this.interval != null)
            {
                this.interval = null;
            }
        }
    }

    public partial class IRec09SignalType
    {
        /// <summary>Gets or sets the offset of the value in its message or sample.</summary>
        public int Offset { get { return this.impl.Get<int>(); } set { this.impl.Set(value); } }
        public bool BigEndian { get { return this.impl.Get<bool>(); } set { this.impl.Set(value); } }

        private void __CleanupPrivate()
        {
            if (this.impl != null)
            {
                this.impl = null;
            }
        }
    }
}
