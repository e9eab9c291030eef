using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.Functions
{
    /// <summary>
    /// Represents a value conversion using a range definition table.
    /// </summary>
    [Serializable]
    public class TableRange : AbstractFunction
    {
        #region Fields (1) 

        private Collection<RangeOut> ranges;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRange"/> class. 
        /// </summary>
        public TableRange()
        {
            ranges = new Collection<RangeOut>();
        }

        #endregion Constructors 

        #region Properties (1) 

        /// <summary>
        /// Gets a collection of ranges and their assigned output.
        /// </summary>
        public ReadOnlyCollection<RangeOut> Ranges
        {
            get { return new ReadOnlyCollection<RangeOut>(ranges); }
        }

        #endregion Properties 

        #region Methods (2) 

        /// <summary>
        /// Adds a new range.
        /// </summary>
        /// <param name="lower">The lower border of the range.</param>
        /// <param name="upper">The upper border of the range.</param>
        /// <param name="output">The output.</param>
        public void Add(double lower, double upper, string output)
        {
            // A null output becomes empty text. Empty text never parses as a number, so such a
            // range makes Calculate return the input unchanged.
            if (output == null)
            {
                output = string.Empty;
            }
            if (lower > upper)
            {
                ParameterInfo[] args = System.Reflection.MethodBase.GetCurrentMethod().GetParameters();
                throw new ArgumentException(Resources.ArgumentExceptionValue, args[0].Name);
            }
            foreach (RangeOut item in ranges)
            {
                // Borders count as part of a range, so touching ranges such as [0,10] and [10,20]
                // are rejected. Overlap is checked only here; later changes through RangeOut.Lower
                // and RangeOut.Upper are not compared with the other ranges.
                if (lower >= item.Lower && lower <= item.Upper || upper >= item.Lower && upper <= item.Upper || lower <= item.Lower && upper >= item.Upper)
                {
                    throw new ArgumentException(Resources.ArgumentExceptionAdd);
                }
            }

            RangeOut range = new RangeOut(lower, upper, output);
            ranges.Add(range);
        }

        /// <summary>
        /// Removes a range.
        /// </summary>
        /// <param name="lower">The number defining the lower border of the range.</param>
        /// <returns>True if the range was removed, false otherwise.</returns>
        public bool Remove(double lower)
        {
            RangeOut temp = null;
            foreach (RangeOut range in ranges)
            {
                // Only the first range with exactly this lower border is removed.
                if (range.Lower == lower)
                {
                    temp = range;
                    break;
                }
            }
            return temp != null && ranges.Remove(temp);
        }

        /// <summary>
        /// Calculates a new value: the output of the range that holds the value (borders included).
        /// </summary>
        /// <param name="value">The given value (input value).</param>
        /// <returns>The output as a decimal value; the given value if no range holds it or the output is a text that is no number.</returns>
        public override Value Calculate(Value value)
        {
            Value newValue = value;
            if (IsNumber(value))
            {
                // Integer and unsigned inputs are compared as doubles.
                double input = Convert.ToDouble(value.CurrentValue, CultureInfo.InvariantCulture);
                double result;
                foreach (RangeOut range in ranges)
                {
                    if (input >= range.Lower && input <= range.Upper)
                    {
                        if (double.TryParse(range.Output, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                        {
                            newValue = new Value(new VelmerixValueType(BaseType.Decimal));
                            newValue.CurrentValue = result;
                        }
                        // The search stops at the first range that holds the value, even when its
                        // output is no number. In that case the input is returned unchanged.
                        break;
                    }
                }
            }
            return newValue;
        }

        /// <summary>
        /// Calculates the reverse function: the lower border of the first range whose output is the value.
        /// </summary>
        /// <param name="value">The given value.</param>
        /// <returns>The lower border as a decimal value; the given value if no range has it as output.</returns>
        public override Value Invert(Value value)
        {
            Value newValue = value;
            if (IsNumber(value))
            {
                double output = Convert.ToDouble(value.CurrentValue, CultureInfo.InvariantCulture);
                double result;
                foreach (RangeOut range in ranges)
                {
                    // Outputs are compared for exact equality, and the first added match wins.
                    // With [0,9]→"1" and [10,19]→"1", inverting 1 gives 0.
                    if (double.TryParse(range.Output, NumberStyles.Float, CultureInfo.InvariantCulture, out result) && result == output)
                    {
                        newValue = new Value(new VelmerixValueType(BaseType.Decimal));
                        newValue.CurrentValue = range.Lower;
                        break;
                    }
                }
            }
            return newValue;
        }

        private static bool IsNumber(Value value)
        {
            return value.ValueType.BaseType == BaseType.Decimal || value.ValueType.BaseType == BaseType.Integer || value.ValueType.BaseType == BaseType.Unsigned;
        }

        #endregion Methods 
    }
}
