namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Timestamp constellation of used epoch in XCP clock
    /// </summary>
    public enum eXcpEpoch
    {
        /// <summary>
        /// TAI with respect to MasterEpoch_AT0, 
        /// e.g. number of seconds since 2000-01-01.
        /// All nodes in an STMIN have a common understanding of MasterEpoch_AT0 (STRC_REQ_XEP_AT0)
        /// </summary>
        AtomicTime,
        /// <summary>
        /// UTC, e.g. number of seconds since Jan 1 1970
        /// </summary>
        UTC,
        /// <summary>
        /// Arbitrary epoch; a measurement tool must not use an arbitrary epoch for syntonization
        /// </summary>
        Arbitrary
    }
}
