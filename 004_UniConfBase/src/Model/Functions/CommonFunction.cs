using System;
using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Model.Functions
{
    /// <summary>
    /// Represents a value conversion function.
    /// </summary>
    [Serializable]
    public class CommonFunction : AbstractFunction
    {
        #region Fields (2) 

        private DE.Velmerix.UniConf.Base.Basics.IArithExpression tree;
        private string description;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonFunction"/> class. 
        /// </summary>
        /// <param name="description">The description of the function</param>
        public CommonFunction(string description)
        {
            this.description = description;
            tree = DE.Velmerix.UniConf.Base.Basics.ExpressionParser.Parse(description);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonFunction"/> class. 
        /// </summary>
        internal CommonFunction()
        {
        }

        #endregion Constructors 

        #region Properties (4) 

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                if (value == null)
                    description = string.Empty;
                else
                    description = value;
            }
        }

        /// <summary>
        /// Gets the factor for the function. An overriden vsalue for this property will return the factor of the current function.
        /// </summary>
        public virtual double Factor
        {
            get;
            private set;
        }

        /// <summary>
        /// return information about properties <see cref="Factor"/> and <see cref="Offset"/>.
        /// </summary>
        public bool FactorOffset
        {
            get { return CalculateFactorOffset(); }
        }

        /// <summary>
        /// Gets the offset for the function. An overriden value for this property will return the offset of the current function.
        /// </summary>
        public virtual double Offset
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the parse tree.
        /// </summary>
        public DE.Velmerix.UniConf.Base.Basics.IArithExpression FunctionTree
        {
            get { return tree; }
            internal set { tree = value; }
        }

        #endregion Properties 

        #region Methods (1) 

        /// <summary>
        /// Calculates factor and offset.
        /// </summary>
        /// <returns>True if successful, false otherwise</returns>
        public virtual bool CalculateFactorOffset()
        {
            bool success = true; // did it work?
            bool multiply = false; // was a multiplication operator involved
            double factor = 1; // will value as factor
            double offset = 0; // will be my offset
            if (tree == null)
                return false;
            System.Type functionType = tree.GetType();

            if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression))
            {
                success = double.TryParse(tree.ValueString, out offset); // offset = const 
                if (!success && tree.ValueString.Contains("X"))
                {
                    offset = 0;
                    factor = 1;
                }
                else
                {
                    factor = 0;
                }
            }
            else if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.AddExpression) || functionType == typeof(DE.Velmerix.UniConf.Base.Basics.SubExpression))
            {
                DE.Velmerix.UniConf.Base.Basics.IBinaryExpression a = (DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)tree;

                if (a.Left.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression) && a.Right.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.MulExpression))
                {// add|sub(const, mul(const, X))
                    success = double.TryParse(a.Left.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
                    a = (DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)a.Right;
                    multiply = true;
                }
                else if (a.Left.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.MulExpression) && a.Right.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression))
                {// add|sub(mul(const, X), const)
                    success = double.TryParse(a.Right.ValueString, out offset);
                    if (typeof(DE.Velmerix.UniConf.Base.Basics.SubExpression) == functionType)
                    {
                        offset *= -1;
                    }
                    a = (DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)a.Left;
                }

                if (a.Left.GetType() != typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression) && a.Right.GetType() != typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression) && success)
                {   // add|sub(add|sub|div, add|sub|div)
                    factor = 1;
                    offset = 0;
                    success = false;
                }
                else
                {
                    if (a.Left.ValueString.Contains("X"))
                    {
                        success = double.TryParse(a.Right.ValueString, out factor);
                    }
                    else
                    {
                        success = double.TryParse(a.Left.ValueString, out factor);
                    }
                    if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.SubExpression) && multiply)
                    {
                        factor *= -1;
                    }
                }
            }
            else if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.MulExpression) || functionType == typeof(DE.Velmerix.UniConf.Base.Basics.DivExpression))
            {// mul(add|sub|mul|div, add|sub|mul|div)
                DE.Velmerix.UniConf.Base.Basics.IBinaryExpression a = (DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)tree;

                if (a.Left.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression) && a.Right.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression))
                {
                    if (a.Left.ValueString.Contains("X"))
                    {
                        success = double.TryParse(a.Right.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
                    }
                    else
                    {
                        success = double.TryParse(a.Left.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
                    }
                }
            }
            else
            {
                success = false;
            }
            if (success)
            {
                Factor = factor;
                Offset = offset;
            }

            return success;
        }

        #endregion Methods 
    }
}
