using System.Runtime.CompilerServices;

namespace DE.Velmerix.UniConf.Base.Model.Segmentations
{
    /// <summary>
    /// Segmentation represents segmentation triggered by application connected to UniConf
    /// </summary>
    public class TriggerSegmentation : AbstractSegmentation
    {
        /// <summary>
        /// Carries only the id, name and comment of the base class.
        /// </summary>
        public TriggerSegmentation()
                : base()
        {
        }
    }
}
