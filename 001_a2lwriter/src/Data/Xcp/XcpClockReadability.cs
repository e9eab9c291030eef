/*
 * Three members numbered 0 to 2; RandomlyReadable is the zero default.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
	public enum XcpClockReadability
	{
		RandomlyReadable,
		LimitedReadable,
		NotReadable,
	}
}
