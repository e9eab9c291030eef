namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// Reflects the COMMON_PARAMETERS part of a XCP_on_* data definition.
    /// </summary>
    public class CommonParameters
    {
        /// <summary>
        /// The constructor is internal. All four parts stay null until they are assigned.
        /// </summary>
        internal CommonParameters()
        {
        }

        #region public properties
        public XcpDaq Daq { get; set; }
        public XcpDaqEvent DaqEvent { get; set; }
        public TimeCorrelation TimeCorrelation { get; set; }
        public ProtocolLayer ProtocolLayer { get; set; }
        #endregion
    }
}
