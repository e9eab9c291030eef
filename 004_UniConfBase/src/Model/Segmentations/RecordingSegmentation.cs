/*
 * A segmentation subtype with no state beyond the inherited name, comment and id.
 */
using System.Runtime.CompilerServices;

namespace DE.Velmerix.UniConf.Base.Model.Segmentations
{
    public class RecordingSegmentation : AbstractSegmentation
    {
        public RecordingSegmentation()
                : base()
        {
        }
    }
}
