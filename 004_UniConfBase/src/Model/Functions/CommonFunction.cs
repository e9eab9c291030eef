using System;
using System.Globalization;
using DE.Velmerix.UniConf.Base.Basics;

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
            // The tree is parsed only here; setting Description later stores the text but keeps
            // the tree parsed from the constructor argument.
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
                // Null is stored as an empty string, so the getter does not return null after a
                // set.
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
            // Reading this recomputes on every call and, when the tree is linear, also overwrites
            // Factor and Offset.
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
            // Recognises only linear shapes: a constant, X, c+X, X+c, c-X, X-c, c±(c*X), (c*X)±c,
            // c*X, X*c and X/c. An identifier is any constant leaf whose text contains "X". Any
            // other shape returns false and leaves Factor and Offset as they were.
            bool success = true; // did it work?
            bool multiply = false; // was a multiplication operator involved
            double factor = 1; // will value as factor
            double offset = 0; // will be my offset
            if (tree == null)
                return false;
            System.Type functionType = tree.GetType();

            // A lone number gives factor 0 and offset = the number, e.g. "5" maps every input to
            // 5. A lone X gives the identity (1, 0). Text without X that is no number fails.
            if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression))
            {
                success = double.TryParse(tree.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out offset); // offset = const 
                if (!success && tree.ValueString.Contains("X"))
                {
                    offset = 0;
                    factor = 1;
                    success = true;
                }
                else
                {
                    factor = 0;
                }
            }
            else if ((functionType == typeof(DE.Velmerix.UniConf.Base.Basics.AddExpression) || functionType == typeof(DE.Velmerix.UniConf.Base.Basics.SubExpression))
                && ((DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)tree).Left.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression) && ((DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)tree).Right.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression))
            {// add|sub(const, X) or add|sub(X, const)
                // Both sides are leaves. X+c gives offset c and X-c gives offset -c, e.g. X-5
                // gives (1, -5). c-X gives factor -1 and offset c. The right side must then hold
                // X.
                DE.Velmerix.UniConf.Base.Basics.IBinaryExpression a = (DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)tree;
                if (a.Left.ValueString.Contains("X"))
                {
                    success = double.TryParse(a.Right.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
                    if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.SubExpression))
                    {
                        offset *= -1;
                    }
                }
                else
                {
                    success = double.TryParse(a.Left.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out offset) && a.Right.ValueString.Contains("X");
                    if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.SubExpression))
                    {
                        factor = -1;
                    }
                }
            }
            else if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.AddExpression) || functionType == typeof(DE.Velmerix.UniConf.Base.Basics.SubExpression))
            {
                DE.Velmerix.UniConf.Base.Basics.IBinaryExpression a = (DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)tree;

                // For a constant minus a product, the offset keeps its sign and the factor is
                // negated below, e.g. 10-2*X gives factor -2 and offset 10.
                if (a.Left.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression) && a.Right.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.MulExpression))
                {// add|sub(const, mul(const, X))
                    success = double.TryParse(a.Left.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
                    a = (DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)a.Right;
                    multiply = true;
                }
                else if (a.Left.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.MulExpression) && a.Right.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression))
                {// add|sub(mul(const, X), const)
                    // For a product minus a constant, the offset is negated instead, e.g. 2*X-3
                    // gives factor 2 and offset -3.
                    success = double.TryParse(a.Right.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
                    if (typeof(DE.Velmerix.UniConf.Base.Basics.SubExpression) == functionType)
                    {
                        offset *= -1;
                    }
                    a = (DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)a.Left;
                }
                else
                {
                    success = false;
                }

                // The product found above must itself have two leaves. Nested sums, divisions or
                // deeper products are not recognised.
                if (!success || a.Left.GetType() != typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression) || a.Right.GetType() != typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression))
                {   // add|sub(add|sub|div, add|sub|div)
                    factor = 1;
                    offset = 0;
                    success = false;
                }
                else
                {
                    if (a.Left.ValueString.Contains("X"))
                    {
                        success = double.TryParse(a.Right.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out factor);
                    }
                    else
                    {
                        success = double.TryParse(a.Left.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out factor);
                    }
                    // Only a product on the right of a subtraction is negated. When the product is
                    // on the left, the sign went into the offset above.
                    if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.SubExpression) && multiply)
                    {
                        factor *= -1;
                    }
                }
            }
            else if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.MulExpression) || functionType == typeof(DE.Velmerix.UniConf.Base.Basics.DivExpression))
            {// mul(add|sub|mul|div, add|sub|mul|div)
                DE.Velmerix.UniConf.Base.Basics.IBinaryExpression a = (DE.Velmerix.UniConf.Base.Basics.IBinaryExpression)tree;

                // Only the side holding X is taken as the variable, and the offset stays 0. X/4
                // gives factor 0.25. c/X fails because only a multiplication may have the constant
                // on the left.
                if (a.Left.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression) && a.Right.GetType() == typeof(DE.Velmerix.UniConf.Base.Basics.ConstExpression))
                {
                    if (a.Left.ValueString.Contains("X"))
                    {
                        success = double.TryParse(a.Right.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out factor);
                        if (functionType == typeof(DE.Velmerix.UniConf.Base.Basics.DivExpression))
                        {// div(X, const)
                            factor = 1 / factor;
                        }
                    }
                    else
                    {
                        success = double.TryParse(a.Left.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out factor) && functionType == typeof(DE.Velmerix.UniConf.Base.Basics.MulExpression);
                    }
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                success = false;
            }
            // A failed call keeps Factor and Offset from the last successful call.
            if (success)
            {
                Factor = factor;
                Offset = offset;
            }

            return success;
        }

        /// <summary>
        /// Calculates a new value with the function: as <see cref="DE.Velmerix.UniConf.Base.Model.Functions.FactorOffset"/> does
        /// if the function has a factor and an offset, else by evaluating the function tree with the value for X.
        /// </summary>
        /// <param name="value">The given value (input value).</param>
        /// <returns>The calculated value (output value); the given value if the function could not be evaluated.</returns>
        public override Value Calculate(Value value)
        {
            Value newValue = value;
            // A linear function is applied through FactorOffset, which keeps integer and unsigned
            // types when the result is whole.
            if (CalculateFactorOffset())
            {
                DE.Velmerix.UniConf.Base.Model.Functions.FactorOffset linear = new DE.Velmerix.UniConf.Base.Model.Functions.FactorOffset();
                linear.Factor = Factor;
                linear.Offset = Offset;
                newValue = linear.Calculate(value);
            }
            else if (tree != null && (value.ValueType.BaseType == BaseType.Decimal || value.ValueType.BaseType == BaseType.Integer || value.ValueType.BaseType == BaseType.Unsigned))
            {
                double input = Convert.ToDouble(value.CurrentValue, CultureInfo.InvariantCulture);
                IExpression result = Bind(tree, input).Evaluate();
                if (result.GetType() == typeof(ConstExpression) && ((ConstExpression)result).Value.GetType() == typeof(double))
                {
                    // A result from the tree is always typed Decimal, whatever the input type was.
                    newValue = new Value(new VelmerixValueType(BaseType.Decimal));
                    newValue.CurrentValue = ((ConstExpression)result).Value;
                }
            }
            return newValue;
        }

        /// <summary>
        /// Calculates the reverse function, as <see cref="DE.Velmerix.UniConf.Base.Model.Functions.FactorOffset"/> does.
        /// </summary>
        /// <param name="value">The given value.</param>
        /// <returns>The calculated value.</returns>
        /// <exception cref="InvalidOperationException">The function has no factor and offset (or a factor of 0) and cannot be inverted.</exception>
        public override Value Invert(Value value)
        {
            // A factor of 0 (a constant function) has no inverse, and non-linear trees cannot be
            // inverted at all.
            if (!CalculateFactorOffset() || Factor == 0)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException);
            }
            DE.Velmerix.UniConf.Base.Model.Functions.FactorOffset linear = new DE.Velmerix.UniConf.Base.Model.Functions.FactorOffset();
            linear.Factor = Factor;
            linear.Offset = Offset;
            return linear.Invert(value);
        }

        /// <summary>
        /// Copies the expression with every identifier (X, X1, ...) replaced by the input, so that evaluating
        /// the copy leaves the function tree as it is.
        /// </summary>
        private static IExpression Bind(IExpression expression, double input)
        {
            // Any constant leaf whose value is a string that does not parse as a number counts as
            // an identifier and is replaced by the input. Numeric strings stay strings. Expression
            // types other than constant, binary and unary are returned as they are, not copied.
            IExpression copy = expression;
            double number;
            if (expression.GetType() == typeof(ConstExpression))
            {
                object constant = ((ConstExpression)expression).Value;
                if (constant.GetType() == typeof(string) && !double.TryParse((string)constant, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    constant = input;
                }
                copy = new ConstExpression() { Value = constant };
            }
            else if (expression is AbstractBinaryExpression)
            {
                AbstractBinaryExpression binary = (AbstractBinaryExpression)expression;
                AbstractBinaryExpression newBinary;
                // The shift direction is a constructor argument, so it is passed on here. Every
                // other binary type must have a parameterless constructor for Activator.
                if (expression.GetType() == typeof(BitShiftExpression))
                {
                    newBinary = new BitShiftExpression(((BitShiftExpression)expression).LeftShift);
                }
                else
                {
                    newBinary = (AbstractBinaryExpression)Activator.CreateInstance(expression.GetType());
                }
                newBinary.Left = Bind(binary.Left, input);
                newBinary.Right = Bind(binary.Right, input);
                copy = newBinary;
            }
            else if (expression is AbstractUnaryExpression)
            {
                AbstractUnaryExpression unary = (AbstractUnaryExpression)expression;
                AbstractUnaryExpression newUnary = (AbstractUnaryExpression)Activator.CreateInstance(expression.GetType());
                newUnary.Operator = unary.Operator;
                // A unary expression without an operand is copied without one.
                if (unary.Expression != null)
                {
                    newUnary.Expression = Bind(unary.Expression, input);
                }
                copy = newUnary;
            }
            return copy;
        }

        #endregion Methods 
    }
}
