namespace DE.Velmerix.Parser.A2L.Data.Xcp {
	/// <summary>
	/// Specifies whether each DAQ list can support a programmable sample rates.
	/// </summary>
	public enum SampleRateType
	{
		/// <summary>
		/// Empty value.
		/// </summary>
		None,
		/// <summary>
		/// The measurement data transmitted only once.
		/// </summary>
		Single,
		
		/// <summary>
		/// Measurement data for variable sample rate determination.
		/// </summary>
		Triple = 3
	}
}
