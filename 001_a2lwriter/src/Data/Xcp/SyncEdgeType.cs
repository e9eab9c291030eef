namespace DE.Velmerix.Parser.A2L.Data.Xcp {
	/// <summary>
	/// Specifies the edge detection of incoming SYNCH messages.
	/// </summary>
	public enum SyncEdgeType
	{
		/// <summary>
		/// Empty value.
		/// </summary>
		None = 0,
		/// <summary>
		/// Only single edge of "SYN"
		/// </summary>
		Single = 1,
		/// <summary>
		/// "SYN" and "DAQ_STOP" sequence
		/// </summary>
		Dual = 2
	}
}
