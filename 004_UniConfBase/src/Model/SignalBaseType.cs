namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Base type of signal values
    /// </summary>
    public enum SignalBaseType
    {
        Unsigned,
        Signed,
        Float,
        Double,
        /// <summary>
        /// SignalType treats this like any unlisted value: 32 bits, Int32 range.
        /// </summary>
        Vehspd
    }
}
