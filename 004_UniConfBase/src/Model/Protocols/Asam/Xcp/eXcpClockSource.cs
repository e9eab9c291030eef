namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Constellation of assignment of clock time source in XCP clock
    /// </summary>
    public enum eXcpClockSource
    {
        /// <summary>
        /// independent XCP slave clock
        /// </summary>
        XcpSlaveClock,
        /// <summary>
        /// clock is slaved to ECU clock 
        /// </summary>
        EcuClock,
        /// <summary>
        /// XCP slave clock could not be a primary clock of an STBM, 
        /// clock is slaved to other XCP slave clock  which is primairy clock of an STMB
        /// </summary>
        XcpSlaveGrandmasterClock,
        /// <summary>
        /// independent ECU clock
        /// </summary>
        EcuGrandmasterClock
    }
}
