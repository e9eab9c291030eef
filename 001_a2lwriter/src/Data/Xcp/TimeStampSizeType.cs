namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
	/// <summary>
	/// Specifies the size of the timestamp in points of the XCP slave.
	/// </summary>
	public enum TimeStampSizeType
	{
		/// <summary>
		/// No timestamp attached.
		/// </summary>
		NoTimeStamp = 0,

		/// <summary>
		/// Timestamp with 1 byte
		/// </summary>
		Byte = 1,
		
		/// <summary>
		/// Timestamp with 2 bytes
		/// </summary>
		Word = 2,
		
		/// <summary>
		/// Timestamp with 4 bytes
		/// </summary>
		DWord = 4
	}
}
