/*
 * A choice of two members, Daq = 0 and Odt = 1, exposed by TPBlob.Consistency.
 */
using DE.Velmerix.Parser.A2L.Data;

namespace DE.Velmerix.Parser.A2L.Data
{
	public enum Consistency
	{
		Daq,
		Odt
	}
}
