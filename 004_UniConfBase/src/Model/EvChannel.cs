using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Channel used for event based acquisition
	/// </summary>
	/// <remarks>
	///		<para>
	///			The class <see cref="EvChannel"/> defines a data source signal used for data acquisition.
	///		</para>
	///		<para>
	///			A <see cref="EvChannelGroup"/> contains a group of signals which are measured / recorded with the same
	///			<see cref="DE.Velmerix.UniConf.Base.Model.IMeasureDevice.Rate"/> and with a common
	///			<see cref="DE.Velmerix.UniConf.Base.Model.IMeasureDevice.CommunicationBuffer"/>.
	///		</para>
	/// </remarks>
	/// <seealso cref="AbstractChannel"/>
	/// <seealso cref="EvChannelGroup"/>
	public class EvChannel : AbstractChannel
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="EvChannel"/> class which refers to an underlying
		///			<see cref="ISignal"/> instance
		/// </summary>
		/// <param name="signal">
		///		This refers to the signal which provides the phyical coding and which is used to make conversion
		///			between measured bytes and measurement values for this channel.
		///	<param>
		public EvChannel(ISignal signal)
		{
			// The base constructor runs implicitly; a null signal is allowed and simply skips
			// registration in UsedBy.
			this.signal = signal;

			if (signal != null)
			{
				signal.UsedBy.Add(this);
			}
		}

		/// <summary>
		/// Chains with null, so a channel made this way is not registered with any signal.
		/// </summary>
		internal EvChannel() : this(null)
		{
		}

		/// <summary>
		///		Gets/sets the unique instance of the signal channel group
		/// </summary>
		/// <remarks>
		///		Note that only an <see cref="EvChannelGroup"/> or a null reference is accepted.
		/// </remarks>
		public override IGroup Group
		{
			get
			{
				return base.Group;
			}

			set
			{
				// EvChannelGroup.AddSignal relies on this accepting an EvChannelGroup; a
				// ChannelGroup throws UnexpectedTypeException.
				if (value == null || value is EvChannelGroup)
				{
					base.Group = value;
				}
				else
				{
					throw new UnexpectedTypeException();
				}
			}
		}

		/// <summary>
		///		Sample rate
		///	</summary>
		public override uint Rate
		{
			get
			{
				// Sporadic events have no fixed rate
				return 0;
			}

			// Assigned rates are discarded; reading Rate always yields 0.
			set
			{
				// Nothing to do
			}
		}
	}
}
