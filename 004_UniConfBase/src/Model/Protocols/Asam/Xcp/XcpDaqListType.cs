namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// DAQ list types of XCP interfaces
    /// </summary>
    public enum XcpDaqListType
    {
        /// <summary>
        /// Nothing defined
        /// </summary>
        None,
        /// <summary>
        /// SynchDaq Meaurement of Parameters, Signals and Locations
        /// </summary>
        Daq = 1,
        /// <summary>
        /// SynchStim Action and Fault Simulation
        /// </summary>
        Stimulation = 2,
        /// <summary>
        /// AsSynchDaq Combination of DAQ and STIM
        /// </summary>
        Both = 3
    }
}
