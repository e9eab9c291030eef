namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    /// <summary>
    /// specifies if all elements of a disctinct feature are memebers of one cosistency segment
    /// </summary>
    public enum Consistency
    {
        /// <summary>
        /// odt based consistency
        /// </summary>
        Odt,
        /// <summary>
        /// DAQ list based consistency
        /// </summary>
        Daq,
        /// <summary>
        /// Event based consistency
        /// </summary>
        Event
    }
}
