namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Specifies the address extension to use for data exchange.
	/// </summary>
	public enum AddressExtension {
		/// <summary>
		/// Address number of first available DAQ list
		/// </summary>
		Daq = 0,
		/// <summary>
		/// Address number of first available ODT
		/// </summary>
		Odt = 1
	}
}
