namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// ECU reached through a diagnostic protocol.
    /// </summary>
    public class DiagnoseDevice : AbstractDevice
    {
        /// <summary>
        /// Address stays 0 until set, and DiagnoseSeries orders series by it.
        /// </summary>
        public DiagnoseDevice()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the address of the ECU in its protocol.
        /// </summary>
        public int Address { get; set; }
    }
}
