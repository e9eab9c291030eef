using System;
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public partial class IRec09CounterRecord
    {
        internal IRec09CounterRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09CounterRecord counter)
            : base(counter)
        {
            this.counter = counter;
        }

        private void __dtor()
        {
            if (this.counter != null)
            {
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
        private void __CleanupPrivate()
        {
            if (this.impl != null)
            {
                this.impl = null;
            }
        }
    }
}
