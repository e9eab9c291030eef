namespace DE.Velmerix.Parser.A2L.Data.Xcp
{

	/// <summary>
	/// Clock reference for calculation of relativ timestamps. Referred to as TIMESTAMP_FIXED flag or SCALING_UNIT.
	/// </summary>
    public enum DaqTimestampRelation
    {
        /// <summary>
		/// The slave clock is used to derive the timestamp.
		/// </summary>
        XcpSlaveClock,
        
		///<summary>
		///The timestamp clock source is the ECU.
		///</summary>
		EcuClock
	}
}
