namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Type of the buffer for filters
    /// </summary>
    public enum BufferType
    {
        /// <summary>
        /// Linear buffer (start and stop condition)
        /// </summary>
        LinearBuffer,
        /// <summary>
        /// Cyclic buffer (always running)
        /// </summary>
        CyclicBuffer
    }
}
