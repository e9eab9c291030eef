/*
 * The six conversion kinds reported by ICompuTab.ConversionType, numbered 0 to 5 in declaration
 * order.
 */
namespace DE.Velmerix.Parser.A2L.Data
{
	public enum ConversionType {
		TabInterpolation,
		TabNoInterpolation,
		TabVerbal,
		RationalFunction,
		Formula,
		Linear,	
	}
}
