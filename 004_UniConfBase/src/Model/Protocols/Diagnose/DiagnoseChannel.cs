namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// Channel of a diagnose signal, requested periodically from its device.
    /// </summary>
    public class DiagnoseChannel : Channel
    {
        /// <summary>
        /// Binds the channel to its signal; RequestRaster stays 0 until set.
        /// </summary>
        public DiagnoseChannel(ISignal signal)
            : base(signal)
        {
        }

        internal DiagnoseChannel()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the raster in which the signal's parameter is requested.
        /// </summary>
        public uint RequestRaster { get; set; }
    }
}
