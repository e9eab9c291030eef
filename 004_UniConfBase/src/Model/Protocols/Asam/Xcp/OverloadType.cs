namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// overload indication mode
    /// </summary>
    public enum OverloadIndicationType
    {
        /// <summary>
        /// disable overload indication (for STIM too)
        /// </summary>
        None,
        /// <summary>
        /// PID signalling mode, possible options: extended 5bit PID, PID-OFF bit
        /// </summary>
        Pid,
        /// <summary>
        /// EVENT CODE signalling mode, disables EVENT on PID, possible options: standard EVENT CODE 0x22 or EVT_CMD
        /// </summary>
        Event
    }
}
