using System.Runtime.CompilerServices;

namespace DE.Velmerix.UniConf.Base.Model.Segmentations
{
    /// <summary>
    /// Segmentation represents triggers on Reboot of the target system
    /// </summary>
    public class RebootSegmentation : AbstractSegmentation
    {
        #region Constructors

        public RebootSegmentation()
        {
            // The default gap time is 10. GapTime has no range check, so 0 is accepted.
            this.gapTime = 10;
        }

        #endregion Constructors

        private uint gapTime;

        /// <summary>
        /// Gets or sets gap time between power off and power on after
        /// which a new measurement will start.
        /// </summary>
        public uint GapTime
        {
            get => this.gapTime;
            set => this.gapTime = value;
        }
    }
}
