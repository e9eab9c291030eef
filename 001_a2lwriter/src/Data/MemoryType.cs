namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Specifies the physical characteristics of the 
	/// memory segment.
	/// </summary>
	public enum MemoryType 
	{
		/// <summary>
		/// Empty value; as 0 it is the default of an unset MemoryType, and inserting members above
		/// Eeprom would shift every later numeric value.
		/// </summary>
		None, 
		/// <summary>
		/// Electrically erasable programmable read-only memory
		/// </summary>
		Eeprom, 
		/// <summary>
		/// Erasable programmable read-only memory
		/// </summary>
		Eprom, 
		/// <summary>
		/// EEPROM, but with a limited lifetime, e.g. each address only survives 100000 write cycles.
		/// </summary>
		Flash, 
		/// <summary>
		/// Random access memory readable and writeable, attention: the checksum algorithm works correctly for RAM on HC08, as well.
		/// </summary>
		Ram, 
		/// <summary>
		/// Read-only Memory. readable, but not writeable. Software must not write to this memory at all.
		/// </summary>
		Rom, 
		/// <summary>
		/// A microprocessor register
		/// </summary>
		Register
	}
}
