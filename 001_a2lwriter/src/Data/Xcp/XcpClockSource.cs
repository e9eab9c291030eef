namespace DE.Velmerix.Parser.A2L.Data.Xcp {

	/// <summary>
	/// Specifies clock source of the origin of a timestamp.
	/// </summary>
	public enum XcpClockSource {
		/// <summary>
		/// Timestamp of direct measurements of the slave itself.
		/// </summary>
		XcpSlaveClock,
		/// <summary>
		/// Timestamp provided by the ECU software.
		/// </summary>
		EcuClock,
		/// <summary>
		/// The distributed synchronization network time from the calbration tool.
		/// </summary>
		XcpSlaveGrandmasterClock,
		/// <summary>
		/// Synchronization network timestamp, internal distribution via time distribution instead of messages.
		/// </summary>
		EcuGrandmasterClock
	}
}
