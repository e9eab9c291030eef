namespace DE.Velmerix.Parser.A2L.Data.Xcp {
    public enum Granularity {
		/// <summary>
		/// Not used.
		/// </summary>
		None = 0,
        /// <summary>
        /// Values are byte counts, so casting gives the size: Word is 2.
        /// </summary>
        Byte = 1,
        Word = 2,
        Dword = 4,
        Dlong = 8
    }
}
