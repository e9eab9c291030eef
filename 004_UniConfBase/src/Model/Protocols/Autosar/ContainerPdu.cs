/*
 * Declares a PDU kind that adds no members to Pdu.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
	public class ContainerPdu : Pdu
	{
		public ContainerPdu()
		{
		}
	}
}
