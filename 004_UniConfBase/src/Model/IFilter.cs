namespace DE.Velmerix.UniConf.Base.Model 
{
    /// <summary>
    /// Interface for all filters
    /// </summary>
    public interface IFilter : IDeepClone
    {
        /// <summary>
        /// Unique Identifier
        /// </summary>
        uint Identifier { get; set; }
        /// <summary>
        /// Special interface where the filter shall be sent
        /// </summary>
        LoggerInterface Interface { get; set; }
        /// <summary>
        /// Name of the filter
        /// </summary>
        string Name { get; set; }
    }
}
