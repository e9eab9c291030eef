using System;

namespace DE.Velmerix.UniConf.Base.Model.Segmentations
{
    /// <summary>
    /// Segmentation is based either on date and time or/and weekdays.
    /// </summary>
    /// <remarks>
    /// The class contains absolute start date otherwise value represented as <see
    /// cref="DateTime.MinValue" /> is supported and acknowledged as "do not reference"
    /// </remarks>
    public class TimeBasedSegmentation : AbstractSegmentation
    {
        #region attributes and properties

        private DateTime startTime;

        private TimeBase timeBase;

        #endregion attributes and properties

        /// <summary>
        /// Gets or sets the absolute start time for segmentation.
        /// </summary>
        public DateTime StartTime
        {
            // DateTime.MinValue means no absolute start time is referenced.
            get => this.startTime != DateTime.MinValue ? this.startTime : DateTime.MinValue;

            set => this.startTime = value;
        }

        /// <summary>
        /// <para>
        /// Gets or sets cyclicity of this segmentation. Segmentation can either be hourly
        /// (before every hour start) or daily (must be specified absolute start date)
        /// </para>
        /// </summary>
        /// <remarks>
        /// Setting this value resets <see cref="StartTime"/> to DateTime.MinValue.
        /// </remarks>
        public TimeBase TimeBaseValue
        {
            get => this.timeBase;
            set
            {
                // Any assignment discards the start time, even one that repeats the same time
                // base. Set StartTime after TimeBaseValue, or it is lost.
                this.startTime = DateTime.MinValue;

                this.timeBase = value;
            }
        }
    }
}
