using System;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		A group of event based signals.
	/// </summary>
	/// <remarks>
	///		An instance of <see cref="EvChannelGroup"/> contains a group of signals which are measured
	///			with the same measurement rate (<see cref="DE.Velmerix.UniConf.Base.Model.IMeasureDevice.Rate"/>) and
	///			a common data buffer (<see cref="DE.Velmerix.UniConf.Base.Model.IMeasureDevice.CommunicationBuffer"/>).
	/// </remarks>
	/// <seealso cref="EvChannel"/>
	public class EvChannelGroup : ChannelGroupCom
	{
		/// <summary>
		///		Adds a signal to the group and sets the <see cref="DE.Velmerix.UniConf.Base.Model.IGroup"/> property of the signal.
		/// </summary>
		/// <remarks>
		/// <para>
		///		A group is not allowed to contain multiple channels with the same <see cref="DE.Velmerix.UniConf.Base.Model.ISignal.Identifier"/>.
		/// </para>
		/// </remarks>
		/// <param name="signal">
		///		The signal to add to the list. Must be a valid instance of type <see cref="EvChannel"/>.
		/// <param>
		/// <exception cref="ArgumentException">
		///		The method received an unexpected object type or a channel with the same identifier already exists.
		/// <exception>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="signal"/> must not be a null reference.
		/// <exception>
		public override void AddSignal(ISignal signal)
		{
			if (signal == null)
			{
				throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			// Only EvChannel instances are accepted; a Channel or any other ISignal type throws
			// ArgumentException.
			EvChannel channel = signal as EvChannel;

			if (channel == null)
			{
				System.Reflection.ParameterInfo[] parameterInfo = System.Reflection.MethodInfo.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionType, parameterInfo[0].Name);
			}

			// Duplicates are matched by Identifier, not by reference, so distinct channels sharing
			// an Identifier are rejected too; the scan is linear.
			foreach (ISignal element in signals)
			{
				if (element.Identifier == channel.Identifier)
				{
					System.Reflection.ParameterInfo[] parameterInfo = System.Reflection.MethodInfo.GetCurrentMethod().GetParameters();
					throw new ArgumentException(Resources.ArgumentExceptionType, parameterInfo[0].Name);
				}
			}

			// The channel is listed before Group is set; a group it previously belonged to is not
			// updated here.
			signals.Add(channel);
			channel.Group = this;
		}
	}
}
