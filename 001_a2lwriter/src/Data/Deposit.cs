namespace DE.Velmerix.Parser.A2L.Data {

	/// <summary>
	/// Specifies if the reference page contains the absolute value or the difference value.
	/// </summary>
	public enum Deposit {
		/// <summary>
		/// The value of reference page is the true value.
		/// </summary>
		Absolute,
		/// <summary>
		/// The value of reference page is the difference to the value of the default page.
		/// </summary>
		Difference
	}
}
