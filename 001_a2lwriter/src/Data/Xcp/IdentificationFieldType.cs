namespace DE.Velmerix.Parser.A2L.Data.Xcp {

	/// <summary>
	/// Specifies the type of PID.
	/// </summary>
    public enum IdentificationFieldType {

		///<summary>
		/// Format absolut ODT number
		///</summary>
        Absolute,

		///<summary>
		///Relative ODT number, absolute DAQ list number. Format byte, Identification field type "REL_BYTE".
		///</summary>
        RelativeByte,

		///<summary>
		///Relative ODT number, absolute DAQ list number. Format word alignment is byte, Identification field type "REL_WORD".
		///</summary>
        RelativeWord,

		///<summary>
		///Relative ODT number, absolute DAQ list number. Format word alignment is also word, Identification field type "REL_WORD_ALIGNED".
		///</summary>
        RelativeWordAligned
    }
}
