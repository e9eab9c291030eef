using System;
using System.Collections.ObjectModel;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Conditions
{
	/// <summary>
	/// Cycle-Condition class.
	/// </summary>
	public class CycleCondition : Condition
	{
		/// <summary>
		/// AddChannel keeps each channel Identifier at most once. Channels exposes this collection
		/// itself, so direct adds skip that check and the UsedBy registration.
		/// </summary>
		private Collection<Channel> channels;

		/// <summary>
		/// Constructs a cycle condition.
		/// </summary>
		public CycleCondition()
		{
			channels = new Collection<Channel>();
		}

		/// <summary>
		/// Retrieves the list of cycle channels to watch.
		/// </summary>
		public Collection<Channel> Channels
		{
			get { return channels; }
		}

		/// <summary>
		/// Adds a channel to the list.
		/// </summary>
		/// <param name="channel">The channel to be added.</param>
		/// <exception cref="ArgumentException">
		/// The channel to be added equals a channel already in the list.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// No channel specified.
		/// </exception>
		public void AddChannel(Channel channel)
		{
			if (channel == null)
			{
				ParameterInfo[] infos = MethodInfo.GetCurrentMethod().GetParameters();
				throw new ArgumentNullException(infos[0].Name, Resources.ArgumentNullException);
			}

			foreach (Channel c in channels)
			{
				// Duplicates are found by Identifier, not by reference, so a different Channel
				// object with the same Identifier is rejected.
				if (c.Identifier == channel.Identifier)
				{
					ParameterInfo[] infos = MethodInfo.GetCurrentMethod().GetParameters();
					throw new ArgumentException(Resources.ArgumentExceptionAdd, infos[0].Name);
				}
			}

			channels.Add(channel);
			// Registered in UsedBy only after the list add succeeded.
			channel.UsedBy.Add(this);
		}

		/// <summary>
		/// Removes a channel from the list.
		/// </summary>
		/// <param name="channel">The signal to be removed.</param>
		/// <returns>True if the channel has been removed, false
		/// if it has not.</returns>
		/// <exception cref="ArgumentNullException">
		/// No channel specified.
		/// </exception>
		public bool RemoveChannel(Channel channel)
		{
			if (channel == null)
			{
				ParameterInfo[] infos = MethodInfo.GetCurrentMethod().GetParameters();
				throw new ArgumentNullException(infos[0].Name, Resources.ArgumentNullException);
			}

			// Unregisters even when the channel was not in the list; the return value reports only
			// the list removal.
			channel.UsedBy.Remove(this);
			return channels.Remove(channel);
		}

		internal override bool Check()
		{
			// A cycle condition without channels fails the check.
			return base.Check() && (Channels.Count > 0);
		}

		#region IDeepClone Members

		/// <summary>
		/// Produces a deep copy of the condition.
		/// </summary>
		/// <returns>A deep copy of the condition.</returns>
		public override object DeepClone()
		{
			CycleCondition c = new CycleCondition();

			DeepCloneFields(c);

			return c;
		}

		/// <summary>
		/// Constructor chaining for DeepCloneFields.
		/// Called by the instance to be replicated.
		/// </summary>
		/// <param name="clone">The clone to append to.</param>
		protected override void DeepCloneFields(Condition clone)
		{
			base.DeepCloneFields(clone);
			CycleCondition cc = (CycleCondition)clone;
			foreach (Channel c in this.channels)
			{
				// The Channel objects are shared with the original, not copied.
				cc.channels.Add(c);
			}
		}
		#endregion
	}
}
