/*
 * Six members numbered 0 to 5. Default, being 0, is what an unset field holds.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp {
	public enum OptimisationType
	{
		Default,
		OdtType16,
		OdtType32,
		OdtType64,
		OdtTypeAlignment,
		MaxEntrySize
	}
}
