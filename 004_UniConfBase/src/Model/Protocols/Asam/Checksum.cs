/*
 * Holds checksum settings: a checksum type, an external function name, a maximum block size and a
 * Source checksum that only this assembly can set.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public class Checksum
	{
		public Checksum()
		{
		}
		public ChecksumType ChecksumType { get; set; }

		public string ExternalFunction { get; set; }

		public ulong MaxBlockSize { get; set; }

		public Checksum Source { get; internal set; }
	}
}
