using System.Runtime.CompilerServices;

namespace DE.Velmerix.UniConf.Base.Model.Segmentations
{
    /// <summary>
    /// Segmentation represents Frequent segmentation which will occur every
    /// <see cref="SegPerHour"/>. 2 per/h are minimal 30 per/h are maximal.
    /// </summary>
    public class FrequentSegmentation : AbstractSegmentation
    {
        #region Constructors

        public FrequentSegmentation()
        {
            // Writes the field directly. 2 is the lowest value the setter allows.
            this.segPerHour = 2;
        }

        #endregion Constructors

        #region attributes and properties

        private uint segPerHour;

        /// <summary>
        /// Gets or sets segmentation frequency within hour. Minimum value is 2 and maximal value is
        /// 30 segmentation per hour.
        /// </summary>
        /// <value>2 &lt;= value &lt;= 30</value>
        public uint SegPerHour
        {
            get => this.segPerHour;

            set
            {
                // Out-of-range values are clamped, not rejected. Example: 0 becomes 2, 45 becomes
                // 30, and 12 stays 12.
                if (value < 2)
                {
                    value = 2;
                }

                if (value > 30)
                {
                    value = 30;
                }

                this.segPerHour = value;
            }
        }

        #endregion attributes and properties
    }
}
