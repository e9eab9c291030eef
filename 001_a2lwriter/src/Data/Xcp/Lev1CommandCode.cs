namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
	/// <summary>
    /// Specifies the Level-1 command codes follow the standard XCP definition and have a meaning for a specific XCP transport layer.
    /// </summary>
    public enum Lev1CommandCode
    {
        ///<summary>
        /// Level-1 command code is not transferred.
        ///</summary>
        None = -1,

        ///<summary>
        ///Gets XCP slave properties
        ///</summary>
        GetVersion = 0,

        /// <summary>
        /// Set the master to work in the other mode than defined in the basic DAQ configuration method..
        /// By calling of this command code corresponding, see also Pack()/Unpack() functions. 
        ///</summary>
        SetDaqPackedMode =1,

        /// <summary>
        /// Get DAQ packed mode query
        /// </summary>
        GetDaqPackedMode = 2,

		/// <summary>
		/// Signals the software debugging command space
		/// </summary>
        SwDbgCommandSpace = 252,

		/// <summary>
		/// Signals the slave internal commands commands
		/// </summary>
		PodCommandSpace = 253
    }
}
