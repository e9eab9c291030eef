namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for segmentation rules
    /// </summary>
    public interface ISegmentation
    {
        /// <summary>
        /// Comment for segmentation rule
        /// </summary>
        string Comment {get; set;}
        /// <summary>
        /// Identification number for segmentation rule. (must be unique withing an output format)
        /// </summary>
        uint Id {get; set;}
        /// <summary>
        /// name of the segmentation rule (whill be shown as column in the output format monitor)
        /// </summary>
        string Name {get; set;}
    }
}
