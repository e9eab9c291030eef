namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// Physical kind of a CAN interface.
    /// </summary>
    public enum CanTypeEnumeration
    {
        /// <summary>High speed CAN (ISO 11898-2)</summary>
        HighSpeed,

        /// <summary>Low speed, fault tolerant CAN (ISO 11898-3)</summary>
        LowSpeed
    }
}
