namespace DE.Velmerix.UniConf.Base.Model.Segmentations
{
    /// <summary>
    /// Segmentation based on a time period
    /// </summary>
    public enum TimeBase
    {
        /// <summary>
        /// Hour is explicitly 0; Day, Week and Month follow as 1 to 3.
        /// </summary>
        Hour = 0, 
        Day,
        Week,
        Month,
    }
}
