/*
 * Extends CanSignal with an array size and a list of multiplexor ranges, each a pair of long
 * values.
 */
using System;
using System.Collections.Generic;
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
	public class PduSignal : CanSignal
	{
		IList<Tuple<long, long>> multiplexorRanges;

		public int ArraySize { get; set; }

		/// <summary>
		/// The list is created on first access, so callers never get null and can add ranges to it
		/// directly.
		/// </summary>
		public IList<Tuple<long, long>> MultiplexorRanges
		{
			get { return multiplexorRanges ?? (multiplexorRanges = new List<Tuple<long, long>>()); }
		}
	}
}
