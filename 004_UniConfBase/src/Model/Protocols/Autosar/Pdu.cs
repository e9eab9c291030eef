/*
 * Serves as the base for PDUs, holding header settings, a link to the frame or PDU that contains
 * it, and a lazily created list of inner PDUs. TotalLength adds the header length to the payload
 * length.
 */
using System.Collections.Generic;
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
	public abstract class Pdu : AbstractSeries, IFrameOrPdu
	{
		IList<Pdu> containedPdus;

        public IFrameOrPdu ContainedBy { get; set; }
		public uint HeaderId { get; set; }
		public ePduHeaderType HeaderType { get; set; }
		public bool Secured { get; set; }
		public int Offset { get; set; }

		public virtual uint PayloadLength { get; set; }

		public uint TotalLength
		{
			get
			{
				// A short header adds 4 and a long header adds 8; any other header type adds 0.
				// For example, PayloadLength 8 with LongHeader gives a TotalLength of 16.
				var headerLength = (HeaderType == ePduHeaderType.ShortHeader) ? (uint)4
					: (HeaderType == ePduHeaderType.LongHeader) ? (uint)8
					: (uint)0;
				return PayloadLength + headerLength;
			}
		}

		public IList<Pdu> ContainedPdus
		{
			get { return containedPdus ?? (containedPdus = new List<Pdu>()); }
		}
	}
}
