namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// The identifier a diagnose signal gets in the logger configuration.
    /// </summary>
    public class DiagnoseSignalRecord
    {
        /// <summary>
        /// The record dictionary keys each record by its signal.
        /// </summary>
        public DiagnoseSignal Signal { get; set; }

        public uint SignalID { get; set; }

        public int SourceType { get; set; }
    }
}
