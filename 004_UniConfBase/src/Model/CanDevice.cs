using DE.Velmerix.UniConf.Base.Model.Protocols;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Definition of a CAN device
	/// </summary>
	public class CanDevice : AbstractDevice
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="CanDevice"/> class with default values
		/// </summary>
		public CanDevice() : base()
		{
		}
	}
}
