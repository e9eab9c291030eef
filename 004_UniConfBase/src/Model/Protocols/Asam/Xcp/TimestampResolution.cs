namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Timestamp resolution
    /// </summary>
    public enum TimestampResolution
    {
        /// <summary>
        /// time unit is 1 ns
        /// </summary>
        Time1NS,
        /// <summary>
        /// time unit is 10 ns
        /// </summary>
        Time10NS,
        /// <summary>
        /// time unit is 100 ns
        /// </summary>
        Time100NS,
        /// <summary>
        /// time unit is 1 us
        /// </summary>
        Time1US,
        /// <summary>
        /// time unit is 10 us
        /// </summary>
        Time10US,
        /// <summary>
        /// time unit is 100 us
        /// </summary>
        Time100US,
        /// <summary>
        /// time unit is 1 ms
        /// </summary>
        Time1MS,
        /// <summary>
        /// time unit is 10 ms
        /// </summary>
        Time10MS,
        /// <summary>
        /// time unit is 100 ms
        /// </summary>
        Time100MS,
        /// <summary>
        /// time unit is 1 s
        /// </summary>
        Time1S,
        /// <summary>
        /// time unit is 1 ps
        /// </summary>
        Time1PS,
        /// <summary>
        /// time unit is 10 ps
        /// </summary>
        Time10PS,
        /// <summary>
        /// time unit is 100 ps
        /// </summary>
        Time100PS
    }
}
