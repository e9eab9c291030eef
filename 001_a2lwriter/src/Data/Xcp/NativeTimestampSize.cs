namespace DE.Velmerix.Parser.A2L.Data.Xcp {

	/// <summary>
	/// Specifies size of a slave clock value.
	/// </summary>
	public enum NativeTimestampSize {
		/// <summary>
		/// 4 byte timestamp
		/// </summary>
		FourByte = 4,
		/// <summary>
		/// 8 byte timestamp
		/// </summary>
		EightByte = 8
	}
}
