/*
 * Four members numbered 0 to 3; SynUnsupported is the zero default.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
	public enum XcpSynchFeature
	{
		SynUnsupported,
		SynchronisationOnly,
		SyntonizationOnly,
		SynAll,
	}
}
