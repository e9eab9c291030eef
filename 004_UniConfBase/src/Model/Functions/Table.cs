using System;
using System.Collections.ObjectModel;
using System.Reflection;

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
            if (verbal && output.GetType() != typeof(string) || !verbal && output.GetType() != typeof(double))
            {
                ParameterInfo[] args = System.Reflection.MethodBase.GetCurrentMethod().GetParameters();
                throw new ArgumentException(Resources.ArgumentExceptionType, args[1].Name);
            }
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
                this.input.RemoveAt(index);
                output.RemoveAt(index);
                success = true;
            }
            return success;
        }

        #endregion Methods 
    }
}
