using System;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model.Protocols;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Signal in a CAN message
	/// </summary>
	/// <remarks>
	///		<para>
	///			The class <see cref="CanSignal"/> allows to access user signals transmitted in a CAN message.
	///		</para>
	///	</remarks>
	public class CanSignal : CarrierSignal
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CanSignal"/> class with default values
		/// </summary>
		public CanSignal() : base()
		{
			// New CAN signals default to an unsigned base type.
			dataType = new SignalType(SignalBaseType.Unsigned);
		}

		/// <summary>
		///		Gets/sets the mathematical expression (option: read-only)
		/// </summary>
		public override IFunction Function {
			// Only the setter is overridden; the getter is inherited. Unlike the base class, null
			// is rejected here.
			set {
				if (value == null)
				{
					throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}
				base.Function = value;
			}
		}

		/// <summary>
		/// Signal type
		/// </summary>
		/// <remarks>
		///		Note that the type cannot be null.
		/// </remarks>
		public override SignalType SignalType
		{
			get
			{
				return dataType;
			}
			set
			{
				dataType = value;
			}
		}

		/// <summary>
		/// True if the signal is encoded in big endian (MSB first)
		/// </summary>
		public bool IsMotorola
		{
			get
			{
				// Any byte order other than MsbFirst reads as false.
				return ((ByteOrder == Model.Protocols.ByteOrder.MsbFirst) ? true : false);
			}
			set
			{
				// Assigning false selects LsbFirst, so writing this property always leaves one of
				// these two byte orders.
				ByteOrder = (value == true) ? Model.Protocols.ByteOrder.MsbFirst : Model.Protocols.ByteOrder.LsbFirst;
			}
		}

		/// <summary>
		///		True if the signal is a multiplexor
		/// </summary>
		public bool IsMultiplexor
		{
			// Only code within this assembly can mark a signal as multiplexor or multiplexed.
			get; internal set;
		}

		/// <summary>
		///		True if the signal is multiplexed
		/// </summary>
		public bool IsMultiplexed
		{
			get; internal set;
		}

		/// <summary>
		///		Value of the multiplexer (if multiplexed)
		/// </summary>
		public uint MultiplexerValue
		{
			get; set;
		}

		/// <summary>
		///		Data type of the signal
		/// </summary>
		private SignalType dataType;
	}
}
