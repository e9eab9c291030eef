namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Constellation of assignment of clock time correlation level in XCP clock
    /// </summary>
    public enum eXcpTimeCorrLevel
    {
        /// <summary>
        /// Observable changes in synchonisation state but no assurance of the duration of the time correlation process.
        /// </summary>
        None,
        /// <summary>
        /// In addition to None: 
        /// Synchonisation able to process "legacy" XCP sync process events when there are not enough resources to 
        /// support the Advanced correction process.
        /// </summary>
        Legacy,
        /// <summary>
        /// In addition to LEVEL_LEGACY: 
        /// A slave sectioning attributing of synchonisation state that shall be capable of containg and updating correction states
        /// and sequence numbers.
        /// </summary>
        Advanced
    }
}
