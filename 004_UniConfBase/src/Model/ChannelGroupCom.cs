using System;
using System.Collections.Generic;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		A group of measured signal
	///	</summary>
	/// <remarks>
	/// <para>
	///		An instance of <see cref="ChannelGroupCom"/> contains a group of signals which are measured
	///			with the same measurement rate (<see cref="DE.Velmerix.UniConf.Base.Model.IMeasureDevice.Rate"/>)
	///			and a common data buffer (<see cref="DE.Velmerix.UniConf.Base.Model.IMeasureDevice.CommunicationBuffer"/>).
	///	</para>
	/// </remarks>
	/// <seealso cref="Channel"/>
	public abstract class ChannelGroupCom : AbstractGroup
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="ChannelGroupCom"/> class with default values.
		/// </summary>
		public ChannelGroupCom() : base()
		{
			// The list is created once; Signals hands out this same mutable instance.
			this.signals = new List<ISignal>();
		}

		/// <summary>
		///		List of channels which reside in this group
		/// </summary>
		public List<ISignal> Signals
		{
			get
			{
				// Callers get the live list; adding through it skips the type and Identifier
				// checks of AddSignal and does not set the channel's Group.
				return this.signals;
			}
		}

		/// <summary>
		///		Adds a signal to the group and sets the <see cref="DE.Velmerix.UniConf.Base.Model.IGroup"/> property of the signal.
		/// </summary>
		/// <remarks>
		/// <para>
		///		A group is not allowed to contain multiple channels with the same <see cref="DE.Velmerix.UniConf.Base.Model.ISignal.Identifier"/>.
		/// </para>
		/// </remarks>
		/// <param name="signal">
		///		The signal to add to the list.
		/// <param>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="signal"/> must not be a null reference.
		/// <exception>
		public abstract void AddSignal(ISignal signal);

		/// <summary>
		///		Removes a signal from the group without re-parenting it to a new group
		/// </summary>
		/// <param name="signal">
		///		The signal to remove from the list. Must be a valid instance of type <see cref="AbstractChannel"/>.
		/// <param>
		/// <returns>
		///		A value indicating whether the signal existed inside this group and was removed
		/// <returns>
		/// <exception cref="ArgumentException">
		///		The method received an unexpected object type.
		/// <exception>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="signal"/> must not be a null reference.
		/// <exception>
		public bool RemoveSignal(ISignal signal)
		{
			if (signal == null)
			{
				throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			// Any AbstractChannel is accepted here, so both Channel and EvChannel can be removed
			// through this base class.
			AbstractChannel channel = signal as AbstractChannel;
			if (channel == null)
			{
				System.Reflection.ParameterInfo[] parameterInfo = System.Reflection.MethodInfo.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionType, parameterInfo[0].Name);
			}

			// Read before the link is cleared, because channel.Signal is null afterwards.
			IndexedMeasurement measurement = channel.Signal as IndexedMeasurement;
			channel.Signal = null;

			// The null-conditional yields null when the signal is not an IndexedMeasurement, so
			// the comparison is false and nothing more happens. When no user is left, the
			// measurement's own Signal is dropped too.
			if (measurement?.UsedBy.Count == 0)
			{
				measurement.Signal = null;
			}

			// Signal and Group are cleared even if the channel was not in this list; the return
			// value reports only the list removal.
			channel.Group = null;
			return signals.Remove(signal);
		}

		/// <summary>
		/// List of channels which reside in this group
		/// </summary>
		protected readonly List<ISignal> signals;
	}
}
