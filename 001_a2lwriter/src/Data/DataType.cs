namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Specifies the representation and the number of bytes of a value.
	/// </summary>
	public enum DataType
	{
		/// <summary>
		/// Unsigned byte.
		/// </summary>
		UByte,
		/// <summary>
		/// Signed byte: D7 is the the sign bit.
		/// </summary>
		SByte,
		/// <summary>
		/// Unsigned word.
		/// </summary>
		UWord,
		/// <summary>
		/// Signed word: D15 is the the sign bit.
		/// </summary>
		SWord,
		/// <summary>
		/// Unsigned double-word.
		/// </summary>
		ULong,
		/// <summary>
		/// Signed double-word: D31 is the the sign bit.
		/// </summary>
		SLong,
		/// <summary>
		/// IEEE single precision, FLOAT32_IEEE, data type float.
		/// </summary>
		Float,
		/// <summary>
		/// IEEE double precision, FLOAT64_IEEE data type double.
		/// </summary>
		Double
	}
}
