namespace DE.Velmerix.Parser.A2L.Data.Xcp {

    /// <summary>
    /// Static is 0 and therefore the default of DaqConfigType.
    /// </summary>
    public enum DaqConfigType
    {
		///<summary>
		/// Predefined measurement setup
		/// Several sets with different properties can be selected.
		/// The DAQ list size depends on the setting.
		///</summary>
        Static,
		///<summary>
		/// Free configurable measurement setup
		/// </summary>
        Dynamic
    }
}
