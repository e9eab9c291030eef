namespace DE.Velmerix.Parser.A2L.Data.Xcp {

	/// <summary>
	/// NoIndication is 0 and the default; the other two report overloads through different state
	/// bits.
	/// </summary>
	public enum OverloadIndicationType
	{
		/// <summary>
		/// No overload indication.
		/// </summary>
		NoIndication,
		/// <summary>
		/// The first PID if an overload occurred is shown in the DAQ_LIST_STATE_PID bits.
		/// The DAQ_LIST_STATE_OVERLOAD_EVENT bit in the previous message is valid.
		/// </summary>
		PidIndication,
		/// <summary>
		/// The DAQ_LIST_STATE_OVERLOAD_EVENT bit of the state indication indicates that at least one DAQ overload occurred.
		/// No information which DAQ lists are lost. The DAQ_LIST_STATE_PID bits are not valid.
		/// </summary>
		EventIndication
	}
}
