namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Specifies the storage format of multi-byte numbers.
	/// </summary>
	public enum ByteOrder {
		/// <summary>
		/// Empty value.
		/// </summary>
		None,
		/// <summary>
		/// The most significant byte of a number is stored in the lowest address. This is used on Motorola processors.
		/// </summary>
		MsbFirst,
		/// <summary>
		/// The least significant byte of a number is stored in the lowest address. This is used on Intel processors.
		/// </summary>
		LsbFirst
	}
}
