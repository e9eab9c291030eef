namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Interface for measurement channel of an XCP interface
    /// </summary>
    public interface IXcpChannel: IProtocolChannel
    {
        /// <summary>
        /// The one member XCP channels add to IProtocolChannel.
        /// </summary>
        Raster Raster { get; set; }
    }
}
