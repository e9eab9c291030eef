namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Constellation readability of XCP clock.
    /// A Slave cannot change this attribute
    /// </summary>
    public enum eXcpClockReadability
    {
        /// <summary>
        /// local timestamp is randomly readable within EV_TIME_SYNCH
        /// </summary>
        RandomlyReadable,
        /// <summary>
        /// local timestamp is readable only on event
        /// CMD TIME_CORRLATION_PROPERTIES with cluster_id of the current slave
        /// </summary>
        LimitedReadable,
        /// <summary>
        /// local timestamp is NOT externally readable
        /// </summary>
        NotReadable
    }
}
