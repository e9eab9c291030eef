namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// Data transfer direction. Also referred to as TYPE or MODE of the DAQ list.
    /// </summary>
    public enum DaqListType
    {
        ///<summary>
        /// Not specified
        ///</summary>
        Undefined,
        ///<summary>
        /// DAQ list type for measurement.
        ///</summary>
        Daq,
        ///<summary>
        /// DAQ list type for stimulation.
        ///</summary>
        Stim,
        ///<summary>
        /// Can be used for both described ways.
        ///</summary>
        Both
    }
}
