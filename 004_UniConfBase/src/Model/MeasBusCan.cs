using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Definition of CAN module configuration parameters
	///	</summary>
	public class MeasBusCan : AbstractMeasureBus
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="MeasBusCan"/> class with default values
		///	</summary>
		public MeasBusCan() : base(eMeasureBusType.Can)
		{
		}

		/// <summary>
		///		Gets/sets a value indicating whether the module supports / shall use CAN FD features
		/// </summary>
		public bool IsCanFD {
			get; set;
		}

		/// <summary>
		///		Gets/sets the used bit rate [Baud]
		/// </summary>
		public int Bitrate {
			// No range check: any int, including zero or negative values, is stored as given;
			// BitrateFD behaves the same.
			get; set;
		}

		/// <summary>
		/// Gets/sets the used bit rate for fast data transfer [Baud]
		/// </summary>
		public int BitrateFD {
			get; set;
		}
	}
}
