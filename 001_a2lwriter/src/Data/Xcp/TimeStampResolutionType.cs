namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// Specifies the time unit of the timestamp of the XCP slave.
    /// </summary>
    public enum TimeStampResolutionType
    {
        /// <summary>
        /// 1 ns
        /// </summary>
        Unit1ns,
        /// <summary>
        /// 10 ns
        /// </summary>
        Unit10ns,
        /// <summary>
        /// 100 ns
        /// </summary>
        Unit100ns,
        /// <summary>
        /// 1 μs
        /// </summary>
        Unit1us,
        /// <summary>
        /// 10 μs
        /// </summary>
        Unit10us,
        /// <summary>
        /// 100 μs
        /// </summary>
        Unit100us,
        /// <summary>
        /// 1 ms
        /// </summary>
        Unit1ms,
        /// <summary>
        /// 10 ms
        /// </summary>
        Unit10ms,
        /// <summary>
        /// 100 ms
        /// </summary>
        Unit100ms,
        /// <summary>
        /// 1 s
        /// </summary>
        Unit1s,
        /// <summary>
        /// 1 ps
        /// </summary>
        Unit1ps,
        /// <summary>
        /// 10 ps
        /// </summary>
        Unit10ps,
        /// <summary>
        /// 100 ps
        /// </summary>
        Unit100ps
    }
}
