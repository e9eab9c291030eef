/*
 * Holds one address mapping as a source address, a destination address and a length, plus a Source
 * reference to another mapping that only this assembly can set.
 */
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public class AddressMapping
	{
		public AddressMapping()
		{
		}

		public ulong DestinationAddress { get; set; }
		public ulong Length { get; set; }
		public AddressMapping Source { get; internal set; }
		public ulong SourceAddress { get; set; }
	}
}
