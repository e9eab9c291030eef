namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Constellacion of syncronisation support of XCP clock
    /// </summary>
    public enum eXcpSynchFeature
    {
        /// <summary>
        /// Neither syntonisation nor time synchronisation is supported (legacy slave)
        /// </summary>
        SynUnsupported,
        /// <summary>
        /// Slave aligns its timestamp to the masters timestamp, syntonisation is NOT supported
        /// </summary>
        SynchronisationOnly,
        /// <summary>
        /// Slave syncronizes - by local counters - its date rate with the master, but do NOT align its timestamps
        /// </summary>
        SyntonizationOnly,
        /// <summary>
        /// Syntonisation and synchonisation is supported
        /// </summary>
        SynAll
    }
}
