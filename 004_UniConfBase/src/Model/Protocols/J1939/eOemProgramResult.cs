namespace DE.Velmerix.UniConf.Base.Model.Protocols.J1939
{
    /// <summary>
    /// Sending types of signals
    /// </summary>
    public enum SignalSendType
    {
        /// <summary>
        /// Cyclic is 0, so an unset send type reads as Cyclic.
        /// </summary>
        Cyclic,
        CyclicIfActive,
        NoSendType
    }
}
