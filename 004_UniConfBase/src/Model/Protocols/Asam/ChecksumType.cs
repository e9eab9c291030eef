namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    /// <summary>
    /// Different checksum types
    /// </summary>
    public enum ChecksumType
    {
        /// <summary>
        ///  checksum check turned off
        /// </summary>
        None,
        /// <summary>
        /// Add11 to Crc32 take implicit values 1 to 9; UserDefined is fixed at 25.
        /// </summary>
        Add11,
        Add12,
        Add14,
        Add22,
        Add24,
        Add44,
        Crc16,
        Crc16Citt,
        Crc32,

        UserDefined = 25
    }
}
