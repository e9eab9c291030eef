/*
 * Five channel option enums. Each numbers its members from 0, so an unset field holds the first
 * member.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData {
	public enum CalibType {
		None,
		Offset,
		TwoPoint
	}
	public enum PtRange {
		PtNormal,
		PtExtended,
		PtFine
	}
	public enum PtSensor {
		Pt100,
		Pt1000
	}
	public enum TedsVerification {
		NoCheck,
		FastCheck,
		FullCheck
	}
	public enum ThResolution {
		Th1dC,
		Th1C,
		Th16Bit
	}
}
