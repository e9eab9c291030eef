namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Definition of a value filter
	/// </summary>
	public class MaskValueFilter : AbstractFilter
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="MaskValueFilter"/> class with default values
		/// </summary>
		public MaskValueFilter() : base()
		{
		}

		/// <summary>
		///		Gets/sets the bit mask.
		/// </summary>
		public uint Mask
		{
			get
			{
				return mask;
			}

			set
			{
				mask = value;
			}
		}

		/// <summary>
		///		Gets/sets the value for matching.
		/// </summary>
		public uint Value
		{
			get
			{
				return value;
			}

			set
			{
				this.value = value;
			}
		}

		/// <summary>
		///		Deep clone - contract an exact replia of this instance
		/// </summary>
		/// <returns>
		///		An object which represents a deep copy of this instance
		/// </returns>
		public override object DeepClone()
		{
			// Derived classes need their own DeepClone, since this one always creates a
			// MaskValueFilter.
			MaskValueFilter clone = new MaskValueFilter();
			DeepCloneFields(clone);
			return clone;
		}

		/// <summary>
		///		Deep clone - replace all member fields by deep copy clones
		///	</summary>
		/// <param name="clone">
		///		The 'cloned' instance on which all member's clone are to be assigned
		/// <param>
		protected override void DeepCloneFields(object clone)
		{
			// Base fields are copied first, then this type's own fields.
			base.DeepCloneFields(clone);

			// Throws InvalidCastException if clone is not a MaskValueFilter.
			MaskValueFilter maskValueFilter = (MaskValueFilter)clone;
			// Both fields are value types, so plain assignment is a full copy.
			maskValueFilter.mask = this.mask;
			maskValueFilter.value = this.value;
		}

		/// <summary>
		///		Bit mask
		/// </summary>
		private uint mask;

		/// <summary>
		///		Measurement value
		/// </summary>
		private uint value;
	}
}
