using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model.Functions
{
    /// <summary>
    /// Stores a range to one fixed output in a range description function.
    /// </summary>
    [Serializable]
    public class RangeOut
    {
        #region Fields (3) 

        private double lower;
        private double upper;
        private string output;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeOut"/> class. 
        /// </summary>
        internal RangeOut()
        {
            // Output is never null; the constructors and the setter turn null into an empty
            // string.
            output = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeOut"/> class. 
        /// </summary>
        /// <param name="lower">The lower border of the range</param>
        /// <param name="upper">The upper border of the range</param>
        /// <param name="output">The output</param>
        internal RangeOut(double lower, double upper, string output)
        {
            // Equal borders are allowed and form a single point range. The exception names the
            // lower parameter.
            if (lower > upper)
            {
                ParameterInfo[] args = System.Reflection.MethodBase.GetCurrentMethod().GetParameters();
                throw new ArgumentException(Resources.ArgumentExceptionValue, args[0].Name);
            }
            this.lower = lower;
            this.upper = upper;
            if (output == null)
                this.output = string.Empty;
            else
                this.output = output;
        }

        #endregion Constructors 

        #region Properties (3) 

        /// <summary>
        /// Gets or sets the lower border of the range.
        /// </summary>
        public double Lower
        {
            get { return lower; }
            set
            {
                // Lower may not pass Upper. To move a range upward, set Upper first and then
                // Lower; to move it downward, set Lower first.
                if (value > upper)
                {
                    // GetCurrentMethod names the setter itself, e.g. "set_Lower", not the
                    // property.
                    MethodBase args = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, args.Name);
                }
                lower = value;
            }
        }

        /// <summary>
        /// Gets or sets the upper border of the range.
        /// </summary>
        public double Upper
        {
            get { return upper; }
            set
            {
                if (value < lower)
                {
                    MethodBase args = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, args.Name);
                }
                upper = value;
            }
        }

        /// <summary>
        /// Gets or sets the output.
        /// </summary>
        public string Output
        {
            get { return output; }
            set
            {
                if (value == null)
                    output = string.Empty;
                else
                    output = value;
            }
        }

        #endregion Properties 
    }
}
