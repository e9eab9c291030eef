namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// Protocol of a GPS receiver.
    /// </summary>
    public enum GpsProtocol
    {
        /// <summary>NMEA 0183</summary>
        Nmea = 0
    }
}
