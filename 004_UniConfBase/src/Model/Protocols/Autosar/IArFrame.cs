namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
    /// <summary>
    /// Frame that belongs to an ECU (Control Unit) or has no known source
    /// </summary>
    public interface IArFrame : IFrameOrPdu, ISeries
    {
        /// <summary>
        /// Reference type; per the summary a frame may have no known source.
        /// </summary>
        IMeasureDevice OwningDevice { get; set; }
    }
}
