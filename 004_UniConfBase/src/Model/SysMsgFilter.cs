namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// A filter for system messages.
    /// </summary>
    public class SysMsgFilter : AbstractFilter
    {
        private uint sysMsgType;
        private uint min, max;

        /// <summary>
        /// Initializes a new instance of the <see cref="SysMsgFilter"/> class.
        /// </summary>
        public SysMsgFilter()
        {
            this.min = 0;
            // The default range covers every 24-bit ID, from 0 to 0xFFFFFF.
            this.max = 0xFFFFFF;
            this.sysMsgType = 0;
        }

        /// <summary>
        /// Gets or sets the SysMsg Type.
        /// </summary>
        /// <value>The SysMsg Type.</value>
        public uint SysMsgType
        {
            get { return this.sysMsgType; }
            set
            {
                // Types above 0x1F are clamped rather than rejected, so 40 is stored as 31.
                if (value > 0x1F)
                {
                    value = 0x1F;
                }

                this.sysMsgType = value;
            }
        }

        /// <summary>
        /// Gets or sets the min SysMsg ID range.
        /// </summary>
        /// <value>The min SysMsg ID range.</value>
        public uint Min
        {
            get { return this.min; }
            set
            {
                // Min is clamped to the current Max, so min never exceeds max. Order matters: with
                // a range of 0..10, setting Min to 20 stores 10, so raise Max before Min.
                if (value > this.max)
                {
                    value = this.max;
                }

                this.min = value;
            }
        }

        /// <summary>
        /// Gets or sets the max SysMsg ID range.
        /// </summary>
        /// <value>The max SysMsg ID range.</value>
        public uint Max
        {
            get { return this.max; }
            set
            {
                // The value is capped at 24 bits first and then raised to Min if it falls below
                // it, which keeps min ≤ max ≤ 0xFFFFFF.
                if (value > 0xFFFFFF)
                {
                    value = 0xFFFFFF;
                }

                if (value < this.min)
                {
                    value = this.min;
                }

                this.max = value;
            }
        }

        /// <summary>
        /// Goes  trough all living subobjects and creates deep copy of these subobjects.
        /// </summary>
        /// <returns> the deep cloned SysMsgFilter object </returns>
        public override object DeepClone()
        {
            SysMsgFilter clone = new SysMsgFilter();
            this.DeepCloneFields(clone);
            return clone;
        }

        /// <summary>
        /// Deeps the clone fields.
        /// </summary>
        /// <param name="clone">The clone.</param>
        protected override void DeepCloneFields(object clone)
        {
            base.DeepCloneFields(clone);
            SysMsgFilter cloneObj = (SysMsgFilter)clone;
            // Copying the fields skips the clamping setters. Values that already meet the limits
            // cannot be shifted by the order in which they are assigned.
            cloneObj.sysMsgType = this.sysMsgType;
            cloneObj.min = this.min;
            cloneObj.max = this.max;
        }
    }
}
