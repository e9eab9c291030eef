namespace DE.Velmerix.Parser.A2L.Data.Xcp {
	/// <summary>
	/// Specifies grouping mode of the measurement values.
	/// </summary>
	public enum PackedModeGroupMode
	{
		/// <summary>
		/// XCPPlus slave support grouping by ODT elements.
		/// </summary>
		ElementGrouped  = 1,
		
		/// <summary>
		/// XCPPlus slave support grouping by events.
		/// </summary>
		EventGrouped = 2
	}
}
