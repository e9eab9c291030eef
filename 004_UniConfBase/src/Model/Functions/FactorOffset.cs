using System;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.Functions {
	/// <summary>
	/// Represents a value conversion function.
	/// </summary>
	[Serializable]
	public class FactorOffset : AbstractFunction {
		#region Fields (3) 

		private double factor;
		private double offset;
		/// <summary>
		/// True when the factor or the offset has a fractional part. Integer and unsigned inputs
		/// then always give Decimal results, even when the result is whole.
		/// </summary>
		private bool rational;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="FactorOffset"/> class. 
		/// </summary>
		public FactorOffset() {
			// Starts as the identity, with factor 1 and offset 0.
			Factor = 1;
		}

		#endregion Constructors 

		#region Properties (2)

		/// <summary>
		/// Gets or sets the factor of the function.
		/// </summary>
		public double Factor {
			get { return factor; }
			set {
				// A whole value clears the flag only if the offset is whole too. For example,
				// Offset 0.5 followed by Factor 2 keeps rational set.
				if (Math.Floor(value) != value) {
					rational = true;
				} else if (Math.Floor(Offset) == Offset) {
					rational = false;
				}
				factor = value;
			}
		}

		/// <summary>
		/// Gets or sets the offset of the function.
		/// </summary>
		public double Offset {
			get { return offset; }
			set {
				// Mirrors the Factor setter: a whole offset clears the flag only if the factor is
				// whole.
				if (Math.Floor(value) != value) {
					rational = true;
				} else if (Math.Floor(Factor) == Factor) {
					rational = false;
				}
				offset = value;
			}
		}

		#endregion Properties 

		#region Methods (4)

		/// <summary>
		/// Calculates a new value with the function.
		/// </summary>
		/// <param name="value">The given value (input value).</param>
		/// <returns>The calculated value (output value).</returns>
		public override Value Calculate(Value value) {
			Value newValue;
			if (value.ValueType.BaseType == BaseType.Decimal) {
				newValue = new Value(value.ValueType);
				newValue.CurrentValue = Calculate((double)value.CurrentValue);
			} else if (value.ValueType.BaseType == BaseType.Integer) {
				// With factor 2 and offset 1, an input of 3 gives the long value 7. With factor
				// 0.5, any input gives a Decimal result.
				double temporary = Factor * (long)value.CurrentValue + Offset;
				if (Math.Floor(temporary) == temporary && rational == false) {
					newValue = new Value(value.ValueType);
					newValue.CurrentValue = (long)temporary;
				} else {
					newValue = new Value(new VelmerixValueType(BaseType.Decimal));
					newValue.CurrentValue = temporary;
				}
			} else if (value.ValueType.BaseType == BaseType.Unsigned) {
				double temporary = Factor * (ulong)value.CurrentValue + Offset;
				if (Math.Floor(temporary) == temporary && rational == false) {
					// A negative whole result cannot be held by ulong, so it is stored as Integer
					// instead.
					if (temporary >= 0) {
						newValue = new Value(value.ValueType);
						newValue.CurrentValue = (ulong)temporary;
					} else    // do I change the base type?
					  {
						newValue = new Value(new VelmerixValueType(BaseType.Integer));
						newValue.CurrentValue = (long)temporary;
					}
				} else {
					newValue = new Value(new VelmerixValueType(BaseType.Decimal));
					newValue.CurrentValue = temporary;
				}
			} else {
				// Base types other than decimal, integer and unsigned pass through unchanged.
				newValue = value;
			}
			return newValue;
		}

		/// <summary>
		/// Calculates the reverse function.
		/// </summary>
		/// <param name="value">The given value.</param>
		/// <returns>The calculated value.</returns>
		public override Value Invert(Value value) {
			Value newValue;
			if (value.ValueType.BaseType == BaseType.Decimal) {
				// Unlike Calculate, a new Decimal type is created here instead of reusing the
				// input's ValueType.
				newValue = new Value(new VelmerixValueType(BaseType.Decimal));
				newValue.CurrentValue = Invert((double)value.CurrentValue);
			} else if (value.ValueType.BaseType == BaseType.Integer) {
				// The rational flag is not consulted here; only whether the quotient is whole
				// decides the type. With factor 2 and offset 1, an input of 7 gives the Integer 3.
				double temporary = ((long)value.CurrentValue - Offset) / Factor;
				if (Math.Floor(temporary) == temporary) {
					newValue = new Value(new VelmerixValueType(BaseType.Integer));
					newValue.CurrentValue = (long)temporary;
				} else {
					newValue = new Value(new VelmerixValueType(BaseType.Decimal));
					newValue.CurrentValue = temporary;
				}
			} else if (value.ValueType.BaseType == BaseType.Unsigned) {
				double temporary = ((ulong)value.CurrentValue - Offset) / Factor;
				if (Math.Floor(temporary) == temporary) {
					if (temporary >= 0) {
						newValue = new Value(new VelmerixValueType(BaseType.Unsigned));
						newValue.CurrentValue = (ulong)temporary;
					} else {
						newValue = new Value(new VelmerixValueType(BaseType.Integer));
						newValue.CurrentValue = (long)temporary;
					}
				} else {
					newValue = new Value(new VelmerixValueType(BaseType.Decimal));
					newValue.CurrentValue = temporary;
				}
			} else {
				newValue = value;
			}
			return newValue;
		}

		/// <summary>
		/// Do the factor/ offset calculation.
		/// </summary>
		/// <param name="value">The given value.</param>
		/// <returns></returns>
		private double Calculate(double value) {
			return Factor * value + Offset;
		}

		/// <summary>
		/// Performs the inverted calculation.
		/// </summary>
		/// <param name="value">The given value.</param>
		/// <returns></returns>
		private double Invert(double value) {
			return (value - Offset) / Factor;
		}

		#endregion Methods 
	}
}
