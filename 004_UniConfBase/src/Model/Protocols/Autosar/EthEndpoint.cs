/*
 * Describes one network endpoint by IP address, port and protocol, and formats it as text for
 * display names.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
	public class EthEndpoint
	{
		public string IpAddr { get; set; }
		public uint Port { get; set; }
		public EIpProtocol IpProtocol { get; set; }
		
		public override string ToString() 
		{
			var ipAddr = IpAddr ?? string.Empty;
			// Any protocol other than Udp prints as TCP. For example, a null address with port 80
			// and Tcp gives ":80 TCP".
			var ipProtocol = IpProtocol == EIpProtocol.Udp ? "UDP" : "TCP";
			return $"{ipAddr}:{Port} {ipProtocol}";
		}
	}
}
