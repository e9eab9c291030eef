using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Definition of System module configuration parameters
	/// </summary>
	public class MeasBusSystem : AbstractMeasureBus
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="MeasBusSystem"/> class with default values
		///	</summary>
		public MeasBusSystem() : base(eMeasureBusType.System)
		{
		}
	}
}
