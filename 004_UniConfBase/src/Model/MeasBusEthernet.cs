using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Definition of Ethernet module configuration parameters
	/// </summary>
	public class MeasBusEthernet : AbstractMeasureBus
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="MeasBusEthernet"/> class with default values
		///	</summary>
		public MeasBusEthernet() : base(eMeasureBusType.Ethernet)
		{
		}
	}
}
