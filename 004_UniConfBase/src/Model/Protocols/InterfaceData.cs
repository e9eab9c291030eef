namespace DE.Velmerix.UniConf.Base.Model.Protocols
{
    /// <summary>
    /// Type of an calibration and measurement interface 
    /// </summary>
    public enum InterfaceData
    {
        /// <summary>
        /// CCP V2.1 over CAN
        /// </summary>
        Ccp,
        /// <summary>
        /// XCP V1.0 over CAN
        /// </summary>
        XcpOnCan,
        /// <summary>
        /// XCP V1.0 over TCP/IP
        /// </summary>
        XcpOnTcp,
        /// <summary>
        /// XCP V1.0 over UDP/IP 
        /// </summary>
        XcpOnUdp
    }
}
