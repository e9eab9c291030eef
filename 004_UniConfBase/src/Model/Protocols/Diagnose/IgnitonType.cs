namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// Describe the ignition type of on an vehicle
    /// </summary>
    public enum eIgnitionType
    {
        /// <summary>
        /// Unknown is 0 and the default; None, listed later as an unexpected result, is a separate
        /// value, 3.
        /// </summary>
        Unknown,
        /// <summary>
        /// Gasoline (spark ignition)
        /// </summary>
        Spark,
        /// <summary>
        /// Diesel (compression ignition)
        /// </summary>
        Compression,
        /// <summary>
        /// Unexpected result
        /// </summary>
        None,
        /// <summary>
        /// Gasoline + Diesel (spark and compression)
        /// </summary>
        Both

    }
}
