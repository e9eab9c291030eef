namespace DE.Velmerix.Parser.A2L.Data.Xcp {

	/// <summary>
	/// Specifies whether consistency is granted within one DAQ list or one Event of measuring data.
	/// </summary>
	public enum XcpConsistency
	{
		/// <summary>
		/// XCP slave provides consistency within all measuring signal within a DAQ list.
		/// </summary>
		Daq,
		
		/// <summary>
		/// XCP salve provides consistency just for measuring signals which are measured concurrently i.e. which are in a same Event.
		/// Note: Signals which are not measured concurrently still need have bigger error than same Event signal, because e.g. both can process a edge trigger, but then need sampled different.
		/// </summary>
		Event
	}
}
