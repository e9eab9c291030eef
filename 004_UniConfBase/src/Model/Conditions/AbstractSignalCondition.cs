using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Conditions
{
	/// <summary>
	/// Signal oriented condition.
	/// </summary>
	public abstract class AbstractSignalCondition : Condition
	{
		/// <summary>
		/// Kept in sync with the signal's UsedBy list by the constructor and the Signal setter, so
		/// assign through Signal rather than this field.
		/// </summary>
		private ISignal signal;

		/// <summary>
		/// Constructs a signal oriented condition. For internal use only.
		/// </summary>
		protected AbstractSignalCondition() : base()
		{
		}

		/// <summary>
		/// Constructs a signal oriented condition.
		/// </summary>
		/// <param name="signal">The signal to watch.</param>
		protected AbstractSignalCondition(ISignal signal)
		{
			if (signal == null)
			{
				ParameterInfo[] infos = MethodInfo.GetCurrentMethod().GetParameters();
				throw ExceptionRaiser.ArgumentNull(MethodInfo.GetCurrentMethod(), 0);
			}

			// Registers this condition with the signal so the signal knows it is in use.
			this.signal = signal;
			if (signal != null) signal.UsedBy.Add(this);
		}

		/// <summary>
		/// Retrieves or sets the lead time measured in ms. The condition becomes
		/// valid once the configured time has elapsed.
		/// </summary>
		public uint LeadTime
		{
			get;
			set;
		}

		/// <summary>
		/// Retrieves or sets the signal.
		/// </summary>
		public virtual ISignal Signal
		{
			get { return signal; }
			set
			{
				// Assigning the same signal again is a no-op, so it adds no second UsedBy entry.
				if (value != signal)
				{
					// Unregisters from the old signal before switching; a null value leaves the
					// condition without a signal.
					if (signal != null) signal.UsedBy.Remove(this);
					signal = value;
					if (signal != null) signal.UsedBy.Add(this);
				}
			}
		}

		/// <summary>
		/// Constuctor chaining for DeepCloneFields.
		/// Called by the instance to be replicated.
		/// </summary>
		/// <param name="clone">The clone to append to.</param>
		protected override void DeepCloneFields(Condition clone)
		{
			// Signal is not copied here; the clone already received it through its constructor in
			// DeepClone.
			base.DeepCloneFields(clone);
			((AbstractSignalCondition)clone).LeadTime = LeadTime;
		}

		internal override bool Check()
		{
			// A signal condition is complete only once a signal is assigned.
			return base.Check() && (Signal != null);
		}
	}
}
