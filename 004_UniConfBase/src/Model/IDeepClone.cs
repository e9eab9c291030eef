namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for deep cloning
    /// </summary>
    public interface IDeepClone
    {
        /// <summary>
        /// Method for deep clone
        /// </summary>
        /// <returns>cloned object</returns>
        object DeepClone();
    }
}
