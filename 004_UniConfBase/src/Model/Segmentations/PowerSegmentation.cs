/*
 * A segmentation kind that adds nothing to the base, so it carries only name, comment and id.
 */
using System.Runtime.CompilerServices;

namespace DE.Velmerix.UniConf.Base.Model.Segmentations
{
    /// <summary>
    /// Segmentation represents Power segmentation
    /// </summary>
    public class PowerSegmentation : AbstractSegmentation
    {
        public PowerSegmentation()
                : base()
        {
        }
    }
}
