using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// TimeCorrelationDevPara
    /// </summary>
    public class TimeCorrelationDevPara
    {
        /// <summary>
        /// Gets or sets a value indicating whether DAQ timestamps relate to ECU.
        /// </summary>
        public bool DaqTimestampsRelateToEcu { get; set; }

        /// <summary>
        /// Gets or sets the clock source.
        /// </summary>
        /// <value>The clock source.</value>
        public eXcpClockSource ClockSource { get; set; }

        /// <summary>
        /// Gets or sets the quality.
        /// </summary>
        /// <value>The quality.</value>
        public byte Quality { get; set; } = 0x10;

        /// <summary>
        /// Gets or sets the clock identifier.
        /// </summary>
        /// <value>The clock identifier.</value>
        public byte[] ClockID { get; set; } = new byte[8];

        /// <summary>
        /// Gets or sets the clock readability.
        /// </summary>
        /// <value>The clock readability.</value>
        public eXcpClockReadability Readability { get; set; }

        /// <summary>
        /// Gets or sets the clock synch features.
        /// </summary>
        /// <value>The clock synch features.</value>
        public eXcpSynchFeature SynchFeatures { get; set; }

        /// <summary>
        /// Gets or sets the timestamps ticks.
        /// </summary>
        public uint TimestampTicks { get; set; } = 1;

        /// <summary>
        /// Gets or sets the timestamp unit
        /// </summary>
        /// <value>The timestamp unit.</value>
        public TimestampResolution TimestampUnit { get; set; } = TimestampResolution.Time1US;

        /// <summary>
        /// Gets or sets a value indicating whether timestamp size is 8 byte or 4.
        /// </summary>
        /// <value>True = 8 , False = 4 </value>
        public bool TimestampSize8 { get; set; } = true;

        /// <summary>
        /// Gets or sets max timestamp value
        /// </summary>
        public ulong MaxTimestampVal { get; set; } = ulong.MaxValue;

        /// <summary>
        /// Gets or sets the epoch.
        /// </summary>
        /// <value>The epoch.</value>
        public eXcpEpoch Epoch { get; set; } = eXcpEpoch.Arbitrary;

        /// <summary>
        /// Every property is copied; ClockID is the only one that needs its own buffer.
        /// </summary>
        internal TimeCorrelationDevPara Copy()
        {
            var targetPara = new TimeCorrelationDevPara()
            {
                DaqTimestampsRelateToEcu = this.DaqTimestampsRelateToEcu,
                ClockSource = this.ClockSource,
                Readability = this.Readability,
                SynchFeatures = this.SynchFeatures,
                Quality = this.Quality,
                TimestampTicks = this.TimestampTicks,
                TimestampUnit = this.TimestampUnit,
                TimestampSize8 = this.TimestampSize8,
                MaxTimestampVal = this.MaxTimestampVal,
                Epoch = this.Epoch
            };

            // New array of the source's length, not a fixed 8, so the copy never shares the buffer
            // with the source.
            targetPara.ClockID = new byte[this.ClockID.Length];
            Array.Copy(this.ClockID, targetPara.ClockID, this.ClockID.Length);

            return targetPara;
        }
    }
}
