namespace DE.Velmerix.Parser.A2L.Data.Xcp {
	/// <summary>
	/// Specifies, whether the timestamp provided by the XCP slave and the UTC time standard need partial consistency or not.
	/// </summary>
	public enum XcpEpoch
	{
		/// <summary>
		/// XCP slave provides a absolut atomic time. Timestamp and UTC time can be compared directly in the master, leap seconds can be calculated e.g.
		/// </summary>
		AtomicTime,
		
		/// <summary>
		/// XCP slave provides "leap seconds adjusted" time, (without also ignores leap seconds).The time calculated by the slave synchronized to a UTC time standard clock.
		/// </summary>
		UTC,
		
		/// <summary>
		///  Arbitrary time sources or time implementations designed for network synchronization (serverless timecorelation at the Master.
		/// </summary>
		Arbitrary
	}
}
