namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Specifies what type of code or data is contained in the segment.
	/// </summary>
	public enum ProgramType {
		/// <summary>
		/// Empty value; being first it is 0, the default for an unset ProgramType field.
		/// </summary>
		None,
		/// <summary>
		/// Calibration data
		/// </summary>
		CalibrationVariables,
		/// <summary>
		/// Any program code
		/// </summary>
		Code,
		/// <summary>
		/// Additional fix data, not to display in user calibration interfaces
		/// </summary>
		Data,
		/// <summary>
		/// Exclude Startup code
		/// </summary>
		ExcludeFromFlash,
		OfflineData,
		Reserved,
		/// <summary>
		/// ECU variables, should not be calibrated
		/// </summary>
		Variables
	}
}
