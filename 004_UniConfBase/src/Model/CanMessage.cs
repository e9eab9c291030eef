using System;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Model.Protocols;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Definition of a CAN message
	/// </summary>
	/// <remarks>
	///	<para>
	///		The CAN message definition includes the specification of a CAN ID, maximum payload size (in bytes)
	///			which influences the tool CAN filter configuration, format (CAN classic CAN-FD), identification (standard / extended)
	///	</para>
	///	<para>
	///		A CAN message specified by its ID can be associated with 1 .. N signals which are carried by this message.
	///	</para>
	/// </remarks>
	public class CanMessage : AbstractSeries
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="CanMessage"/> class with default values.
		/// </summary>
		public CanMessage() : base()
		{
		}

		/// <summary>
		///		Gets/sets the CAN ID
		/// </summary>
		/// <remarks>
		///		The extended CAN ID is indicated by the MSB.
		/// </remarks>
		public virtual uint MessageId
		{
			get
			{
				return canId;
			}

			set
			{
				// Accepted ranges are 0..0x7FF (standard) and 0x80000000..0x9FFFFFFF (flag plus
				// 29-bit ID). E.g. 0x123 and 0x80000123 pass, 0x800 and 0xA0000000 throw; canId
				// stays unchanged on failure.
				if (((value > 0x7FFu) && (value < ExtIdFlag)) ||
					(value > ExtIdFlag + 0x1FFFFFFFu))
				{
					throw new ArgumentException(Resources.ArgumentExceptionValue, MethodInfo.GetCurrentMethod().Name);
				}

				canId = value;
			}
		}

		/// <summary>
		///		Indicates whether the CAN ID is extended or not
		/// </summary>
		public bool IsExtended
		{
			// The MSB (Most Significant Bit) determines the type of the frame (standard (0): 11 bit; extended (1): 29 bit)
			get
			{
				return ((canId & ExtIdFlag) != 0);
			}
			set
			{
				if (value == true)
				{
					// Setting the flag on a valid ID always gives a valid extended ID: at most
					// 0x7FF becomes at most 0x800007FF, and an ID that already has the flag is
					// unchanged.
					canId |= ExtIdFlag;
				}
				else
				{
					// Clearing goes through MessageId, so only IDs up to 0x7FF can become
					// standard: 0x80000123 becomes 0x123, but 0x80000800 throws ArgumentException.
					this.MessageId = this.MessageId & 0x7FFFFFFFu;
				}
			}
		}

		/// <summary>
		///		Indicates whether the message is based on CAN FD
		/// </summary>
		public bool IsCanFd {
			get; set;
		}

		/// <summary>
		///		Indicates whether data should be transferred using high bitrate. High bitrate can only be configured for CAN FD.
		/// </summary>
		public bool BitrateSwitch {
			get; set;
		}

		private const uint ExtIdFlag = 0x80000000u;
		private uint canId;
	}
}
