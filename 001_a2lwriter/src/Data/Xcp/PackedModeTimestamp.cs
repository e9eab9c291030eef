namespace DE.Velmerix.Parser.A2L.Data.Xcp {
	/// <summary>
	/// Specifies the position of the timestamp if timestamped packed mode is used.
	/// </summary>
	public enum PackedModeTimestamp
	{ 
		/// <summary>
		/// "Status last" mode, timestamp first.
		/// </summary>
		StsLast,
		
		/// <summary>
		/// "Status first" mode, timestamp last.
		/// </summary>
		StsFirst
	}
}
