namespace DE.Velmerix.UniConf.Base.Model
{
    using System;
    using System.Reflection;

    /// <summary>
    /// This filter is used, to record or skip all CAN messages in range between min and max. <para />
    /// </summary>
    public class RangeFilter : AbstractFilter
    {
        /// <summary>
        /// Invariant: min &lt;= max, enforced by both setters. Equal values are allowed and give a
        /// one-value range.
        /// </summary>
        private uint max;
        private uint min;

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeFilter" /> class. <para />
        /// </summary>
        public RangeFilter()
        {
            // Min keeps the uint default of 0, so a new filter spans 0 to 2047.
            this.max = 2047;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the maximum value for range. <para />
        /// </summary>
        public uint Max
        {
            get { return this.max; }

            set
            {
                // Each setter checks against the other bound, so order matters. To move 0..2047 to
                // 3000..4000, set Max first; setting Min to 3000 first throws.
                if (value < this.min)
                {
                    var method = MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }

                this.max = value;
            }
        }

        /// <summary>
        /// Gets or sets the minumum value for range. <para />
        /// </summary>
        public uint Min
        {
            get { return this.min; }

            set
            {
                if (value > this.max)
                {
                    var method = MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }

                this.min = value;
            }
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// Gets a copy of the filter instance <para />
        /// </summary>
        /// <returns>Copy of the filter instance</returns>
        public override object DeepClone()
        {
            var range = new RangeFilter();

            this.DeepCloneFields(range);

            return range;
        }

        #endregion


        #region ProtectedMethods

        /// <summary>
        /// Clone the inherited fields into clone object.
        /// </summary>
        /// <param name="clone">Target object.</param>
        protected override void DeepCloneFields(object clone)
        {
            base.DeepCloneFields(clone);

            var range = (RangeFilter)clone;
            // Fields are copied directly, bypassing the setters, so the copy never fails on
            // ordering; the source already holds min <= max.
            range.min = this.min;
            range.max = this.max;
        }
        #endregion
    }
}
