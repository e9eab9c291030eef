namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
	/// <summary>
	/// Free is 0, Odt 1, Daq explicitly 3; 2 has no name.
	/// </summary>
	public enum AddressExtensionType
	{
		/// <summary>
		/// Address extension given in command.
		/// </summary>
		Free,
		///<summary>
		///Address number of first available ODT
		///</summary>
		Odt,
		///<summary>
		///Address number of first available DAQ Lis
		///</summary>
		Daq = 3
	}
}
