/*
 * Backed by uint with the values 0 and 2, so a cast of 1 gives no named member.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX {
	public enum MultiEcatMode:uint {
		MultiEcatMode_10kHz = 0,
		MultiEcatMode_2kHz = 2
	}
}
