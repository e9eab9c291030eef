namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Sync state of a XCP clock
    /// </summary>
    public enum eXcpSyncState
    {
        /// <summary>
        /// do not care (only valid for requested value of xcp status)
        /// </summary>
        DontCare,
        /// <summary>
        /// in case of a XCP v1.1 slave the local timestamp is frequency syntonous to the XCP master timestamp
        /// in case of a XCP v1.0 slave no syntonization is provided
        /// </summary>
        Syntonous,
        /// <summary>
        /// in case of a XCP v1.1 slave timestamps are time aligned (requires also that the slave is syntonous)
        /// </summary>
        Synchronous
    }
}
