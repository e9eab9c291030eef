namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    /// <summary>
    /// Resource states according to XCP standard
    /// </summary>
    public enum ResourceProtection
    {
        None,
        /// <summary>
        /// Calibration is implicitly 1; with Daq 0x02 and Program 0x40 each is a single bit.
        /// </summary>
        Calibration,
        Daq = 0x02,
        Program = 0x40
    }
}
