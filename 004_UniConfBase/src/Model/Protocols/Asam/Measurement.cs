/*
 * Describes a measured variable by address, address extension, array size and element size, with
 * ArraySize starting at 1.
 */
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public class Measurement : CarrierSignal
	{
		public Measurement()
		{
			ArraySize = 1;
		}

		public virtual uint Address { get; set; }

		public virtual uint AddressExtension { get; set; }

		public virtual uint ArraySize { get; internal set; }

		public virtual byte ElementSize { get; set; }

		public virtual Module Module { get; set; }

		/// <summary>
		/// Methode zum setzen des Datentyp des Signals
		/// </summary>
		public override SignalType SignalType { get; set; }

		public uint Size
		{
			// Rounds bits up to whole bytes: 12 bits give 2, 32 give 4.
			get { return (SignalType.DataSize + 7) / 8; }
		}
	}
}
