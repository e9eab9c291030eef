namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Specifies the transmission mode for data which are recorded within either various or only one DAQ list.
	/// </summary>
	public enum DaqMode {
		/// <summary>
		/// Alternating is 0 and therefore the default value of DaqMode.
		/// </summary>
		Alternating,
		Burst
	}
}
