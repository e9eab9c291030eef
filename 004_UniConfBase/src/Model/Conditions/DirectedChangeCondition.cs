namespace DE.Velmerix.UniConf.Base.Model.Conditions
{
	/// <summary>
	/// Change monitoring with direction.
	/// </summary>
	public class DirectedChangeCondition : SignalChangeCondition
	{
		/// <summary>
		/// Construction.
		/// </summary>
		public DirectedChangeCondition()
			: base()
		{
		}

		/// <summary>
		/// Construction.
		/// </summary>
		public DirectedChangeCondition(ISignal signal)
			: base(signal)
		{
		}

		/// <summary>
		/// Read or write access to the change direction.
		/// </summary>
		public bool DescendingDirection
		{
			get;
			set;
		}

		#region IDeepClone Members
		/// <summary>
		/// Produces a deep copy of the condition.
		/// </summary>
		/// <returns>A deep copy of the condition.</returns>
		public override object DeepClone()
		{
			DirectedChangeCondition dcc = null;
			// The signal constructor rejects null and registers the clone in the signal's UsedBy,
			// so without a signal the parameterless one is used.
			if (Signal != null) dcc = new DirectedChangeCondition(Signal);
			else dcc = new DirectedChangeCondition();

			DeepCloneFields(dcc);
			return dcc;
		}

		/// <summary>
		/// Constuctor chaining for DeepCloneFields.  
		/// Called by the instance to be replicated.
		/// </summary>
		/// <param name="clone">The clone to append to.</param>
		protected override void DeepCloneFields(Condition clone)
		{
			// The base copies the common fields and LeadTime; only the direction is added here.
			base.DeepCloneFields(clone);
			((DirectedChangeCondition)clone).DescendingDirection = DescendingDirection;
		}
		#endregion
	}
}
