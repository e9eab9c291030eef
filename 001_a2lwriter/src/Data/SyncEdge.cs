namespace DE.Velmerix.Parser.A2L.Data {
	/// <summary>
	/// Specifies the presentation of incoming SYNCH messages to be detected as "SYN" command or a combination of "SYN" and "STOP_DAQ".
	/// </summary>
	public enum SyncEdge {
		/// <summary>
		/// Only single edge of "SYN" 
		/// </summary>
		Single,
		/// <summary>
		/// "SYN" and "DAQ_STOP" sequence
		/// </summary>
		Dual
	}
}
