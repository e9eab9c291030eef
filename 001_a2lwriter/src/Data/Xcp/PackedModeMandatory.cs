namespace DE.Velmerix.Parser.A2L.Data.Xcp {

	/// <summary>
	/// Specifies whether packed mode in the XCP slave is mandatory or not.
	/// </summary>
	public enum PackedModeMandatory
	{
		/// <summary>
		/// Normal transfer mode mandatory, packed mode supported.
		/// </summary>
		Optional,
		
		/// <summary>
		/// Packed mode for data acquisition mandatory.
		/// </summary>
		Mandatory
	}
}
