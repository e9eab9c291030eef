namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Specifies the access to the characteristic for calibration purposes only.
	/// </summary>
	public enum CalibrationAccess 
	{
		/// <summary>
		/// The characteristic can be calibrated in all kinds of tools.
		/// </summary>
		Calibration, 
		/// <summary>
		/// The characteristic may not be calibrated at all.
		/// </summary>
		NoCalibration, 
		/// <summary>
		/// The characteristic must not be visible by a calibration and measurement tool. Memory locations must not be logged, must not stimulated etc.
		/// </summary>
		NotInMcdSystem, 
		/// <summary>
		/// The characteristic may be calibrated by tools who are offline all the time, typically before the tool attaches to the ECU.
		/// </summary>
		OfflineCalibration
	}
}
