/*
 * The values equal the CAN identifier bit widths, 11 or 29; None is 0.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX {
	public enum CanFrameType {
		None = 0,
		Standard = 11,
		Extended = 29
	}
}
