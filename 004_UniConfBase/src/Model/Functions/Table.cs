using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.Functions
{
    /// <summary>
    /// Represents a value conversion function using a conversion table.
    /// </summary>
    [Serializable]
    public class Table : AbstractFunction
    {
        #region Fields (4) 

        private Collection<double> input;
        private bool interpolated;
        private Collection<object> output;
        private bool verbal;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of class <see cref="Table"/>.
        /// </summary>
        public Table()
        {
            input = new Collection<double>();
            output = new Collection<object>();
        }

        #endregion Constructors 

        #region Properties (4) 

        /// <summary>
        /// Gets a collection of input values for a conversion table.
        /// </summary>
        public ReadOnlyCollection<double> Input
        {
            // This is a read-only wrapper over the live collection, so later Add and Remove calls
            // show through it.
            get { return new ReadOnlyCollection<double>(input); }
        }

        /// <summary>
        /// Gets and sets a value indicating whether output values in a conversion table are interpolated.
        /// </summary>
        /// <exception cref="InvalidOperationException">Function is verbal</exception>
        public bool Interpolated
        {
            get { return interpolated; }
            set
            {
                // Verbal and Interpolated exclude each other; whichever is set first blocks
                // setting the other to true.
                if (verbal && value)
                    throw new InvalidOperationException(Resources.InvalidOperationException);
                interpolated = value;
            }
        }

        /// <summary>
        /// Gets a collection of output values for an conversion table.
        /// </summary>
        public ReadOnlyCollection<object> Output
        {
            get { return new ReadOnlyCollection<object>(output); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the output values in a conversion table are verbal or analogous.
        /// </summary>
        public bool Verbal
        {
            get { return verbal; }
            set
            {
                if (interpolated && value)
                    throw new InvalidOperationException(Resources.InvalidOperationException);
                verbal = value;
            }
        }

        #endregion Properties 

        #region Methods (2) 

        /// <summary>
        /// Adds one item to this table.
        /// </summary>
        /// <param name="input">The input</param>
        /// <param name="output">The output</param>
        public void Add(double input, object output)
        {
            if (output == null)
            {
                ParameterInfo[] args = System.Reflection.MethodBase.GetCurrentMethod().GetParameters();
                throw new ArgumentNullException(args[1].Name, Resources.ArgumentNullException);
            }
            // The output type must match Verbal at the time of adding: a string when verbal, a
            // boxed double otherwise, so an int is rejected. Changing Verbal later does not
            // convert outputs already stored.
            if (verbal && output.GetType() != typeof(string) || !verbal && output.GetType() != typeof(double))
            {
                ParameterInfo[] args = System.Reflection.MethodBase.GetCurrentMethod().GetParameters();
                throw new ArgumentException(Resources.ArgumentExceptionType, args[1].Name);
            }
            // A duplicate input is ignored and the first output is kept. input and output stay
            // index-aligned, which Lookup relies on.
            if (!this.input.Contains(input))
            {
                this.input.Add(input);
                this.output.Add(output);
            }
        }

        /// <summary>
        /// Removes one item from this table.
        /// </summary>
        /// <param name="input">The input</param>
        /// <returns>True if item was removed, false otherwise</returns>
        public bool Remove(double input)
        {
            bool success = false;
            int index = this.input.IndexOf(input);
            if (index >= 0)
            {
                // Removing at the same index in both collections keeps the pairs aligned.
                this.input.RemoveAt(index);
                output.RemoveAt(index);
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Calculates a new value with the table: the output of the nearest input or, if the table is interpolated,
        /// the output interpolated between the neighbouring inputs. Outside the inputs: the output of the first or last input.
        /// </summary>
        /// <param name="value">The given value (input value).</param>
        /// <returns>The calculated value (output value); the given value if the table has no numeric output.</returns>
        public override Value Calculate(Value value)
        {
            Value newValue = value;
            double result;
            // Inputs are the keys and outputs the values. A verbal table works here only if its
            // texts parse as numbers.
            if (IsNumber(value) && Lookup(new List<double>(input).ToArray(), Numbers(), Convert.ToDouble(value.CurrentValue, CultureInfo.InvariantCulture), out result))
            {
                newValue = new Value(new VelmerixValueType(BaseType.Decimal));
                newValue.CurrentValue = result;
            }
            return newValue;
        }

        /// <summary>
        /// Calculates the reverse function: the input of the nearest output or, if the table is interpolated,
        /// the input interpolated between the neighbouring outputs.
        /// </summary>
        /// <param name="value">The given value.</param>
        /// <returns>The calculated value; the given value if the table has no numeric output.</returns>
        public override Value Invert(Value value)
        {
            Value newValue = value;
            double result;
            // Keys and values swap roles. Because Lookup sorts by key, non-monotonic outputs are
            // still searched in ascending order.
            if (IsNumber(value) && Lookup(Numbers(), new List<double>(input).ToArray(), Convert.ToDouble(value.CurrentValue, CultureInfo.InvariantCulture), out result))
            {
                newValue = new Value(new VelmerixValueType(BaseType.Decimal));
                newValue.CurrentValue = result;
            }
            return newValue;
        }

        private static bool IsNumber(Value value)
        {
            return value.ValueType.BaseType == BaseType.Decimal || value.ValueType.BaseType == BaseType.Integer || value.ValueType.BaseType == BaseType.Unsigned;
        }

        /// <summary>
        /// The outputs as numbers; NaN for a verbal output that is no number.
        /// </summary>
        private double[] Numbers()
        {
            double[] numbers = new double[output.Count];
            for (int i = 0; i < output.Count; i++)
            {
                // Add only lets a double or a string in, so the cast to string below holds.
                if (output[i].GetType() == typeof(double))
                {
                    numbers[i] = (double)output[i];
                }
                else if (!double.TryParse((string)output[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
                {
                    numbers[i] = double.NaN;
                }
            }
            return numbers;
        }

        /// <summary>
        /// Looks the key up: the value of the nearest key or, if the table is interpolated, the value interpolated
        /// between the neighbouring keys; beyond the first or last key its value. Pairs with a NaN are left out.
        /// </summary>
        /// <returns>False if there is no pair.</returns>
        private bool Lookup(double[] keys, double[] values, double key, out double result)
        {
            // Pairs where either side is NaN are dropped. The rest are ordered by key, and equal
            // keys keep the order in which they were added.
            List<int> order = new List<int>();
            for (int i = 0; i < keys.Length; i++)
            {
                if (!double.IsNaN(keys[i]) && !double.IsNaN(values[i]))
                {
                    order.Add(i);
                }
            }
            // stable sort: of equal keys the one added first comes first
            order.Sort((a, b) => keys[a] != keys[b] ? keys[a].CompareTo(keys[b]) : a.CompareTo(b));

            result = 0;
            if (order.Count == 0)
            {
                return false;
            }

            int last = order.Count - 1;
            // Keys beyond either end clamp to the value of the first or last key.
            if (key <= keys[order[0]])
            {
                result = values[order[0]];
            }
            else if (key >= keys[order[last]])
            {
                result = values[order[last]];
            }
            else
            {
                // This loop stops at the first key >= key. It cannot run past the end, because key
                // is below the last key here.
                int upper = 1;
                while (keys[order[upper]] < key)
                {
                    upper++;
                }
                int low = order[upper - 1];
                int high = order[upper];
                // When several pairs share a key, the one added first wins.
                if (keys[high] == key)
                {
                    result = values[high];
                }
                else if (interpolated)
                {
                    // This is linear interpolation. With keys 0 and 10 and values 0 and 100, key
                    // 2.5 gives 25.
                    result = values[low] + (key - keys[low]) * (values[high] - values[low]) / (keys[high] - keys[low]);
                }
                else if (key - keys[low] <= keys[high] - key)
                {
                    result = values[low];
                }
                else
                {
                    result = values[high];
                }
            }
            return true;
        }

        #endregion Methods 
    }
}
