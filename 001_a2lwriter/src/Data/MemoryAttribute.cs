namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Specifies the physical location of the memory segment.
	/// </summary>
	public enum MemoryAttribute 
	{
		/// <summary>
		/// Empty value.
		/// </summary>
		None, 
		/// <summary>
		/// The memory segment is allocated within the ECU.
		/// </summary>
		Intern, 
		/// <summary>
		/// The memory segment is allocated outside the ECU, e.g. in an on-board RAM.
		/// </summary>
		Extern
	}
}
