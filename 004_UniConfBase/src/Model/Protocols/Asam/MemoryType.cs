namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    /// <summary>
    /// Addres range indication according to XCP getar
    /// </summary>
    public enum MemoryType
    {
        /// <summary>
        /// None is explicitly 0; Eeprom to Register follow as 1 to 6.
        /// </summary>
        None = 0,
        Eeprom, //!< eeprom
        Eprom,  //!< eprom
        Flash,  //!< flash
        Ram,    //!< ram
        Rom,    //!< rom
        Register//!< register space
    }
}
