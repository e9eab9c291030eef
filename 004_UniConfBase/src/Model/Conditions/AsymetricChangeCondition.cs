namespace DE.Velmerix.UniConf.Base.Model.Conditions
{
	/// <summary>
	/// Change monitoring with separate values for both directions for a signal. 
	/// </summary>
	public class AsymetricChangeCondition : SignalChangeCondition
	{
		private Basics.Value deltaOpposite;

		/// <summary>
		/// Construction with own delta in descent direction.
		/// </summary>
		public AsymetricChangeCondition() : base()
		{
		}

		/// <summary>
		/// Construction with own delta in descent direction.
		/// </summary>
		public AsymetricChangeCondition(ISignal signal) : base(signal)
		{
		}

		/// <summary>
		/// Read access to a value for the descent direction.
		/// </summary>
		public Basics.Value DeltaOpposite
		{
			get
			{
				// Without a signal there is no value type to build a default from, so the cached
				// delta is dropped.
				if (Signal == null) deltaOpposite = null;
				else if ((deltaOpposite == null) || (deltaOpposite.ValueType.BaseType != Signal.ValueType.BaseType))
				{
					// Recomputed on first access and whenever the signal's base type no longer
					// matches, e.g. after switching to a signal of another type; the old delta is
					// discarded.
					deltaOpposite = CalculateDefaultValue();
				}
				return deltaOpposite;
			}
		}

		/// <summary>
		/// Produces a deep copy of the condition.
		/// </summary>
		/// <returns>A deep copy of the condition.</returns>
		public override object DeepClone()
		{
			AsymetricChangeCondition acc = null;
			// The signal constructor throws on null and registers the clone in UsedBy, so it is
			// used only when a signal exists.
			if (Signal != null) acc = new AsymetricChangeCondition(Signal);
			else acc = new AsymetricChangeCondition();

			DeepCloneFields(acc);
			return acc;
		}

		/// <summary>
		/// Constuctor chaining for DeepCloneFields.
		/// Called by the instance to be replicated.
		/// </summary>
		/// <param name="clone">The clone to append to.</param>
		protected override void DeepCloneFields(Condition clone)
		{
			// Copies the cached field directly rather than through DeltaOpposite, so no default is
			// computed here.
			base.DeepCloneFields(clone);
			((AsymetricChangeCondition)clone).deltaOpposite = new Basics.Value(deltaOpposite);
		}
	}
}
