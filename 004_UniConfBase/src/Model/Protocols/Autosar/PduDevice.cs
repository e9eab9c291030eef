/*
 * Declares a PDU device type derived from AbstractDevice, with CAN and Ethernet subtypes; none of
 * the three adds members.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
	public class PduDevice : AbstractDevice
	{
		public PduDevice()
		{
		}
	}

	public class PduDeviceCan : PduDevice
	{
		public PduDeviceCan()
		{
		}
	}

	public class PduDeviceEthernet : PduDevice
	{
		public PduDeviceEthernet()
		{
		}
	}
}
