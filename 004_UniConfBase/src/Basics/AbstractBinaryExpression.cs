using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// abstract base class for all binary expressions. Implements some common methods used for all binary expressions.
    /// </summary>
    public abstract class AbstractBinaryExpression : IBinaryExpression
    {
        /// <summary>
        /// Starts empty so ValueString has operator text before a derived constructor sets
        /// Operator.
        /// </summary>
        private string op = string.Empty;
        private IExpression left;
        private IExpression right;

        /// <summary>
        /// If the left and right operands are ConstExpressions (the have been evaluted already) this method is called.
        /// This method should perform the expected binary operation of this expression in this case.
        /// </summary>
        /// <param name="left">value left of the operator</param>
        /// <param name="right">value right of the operator</param>
        /// <param name="result">the result of the operation</param>
        /// <returns>true if the expression could be evaluted. False if evaluation failed (e.g. conversion issue, unsuppored type for the concrete operator, ...).
        /// If the evaluation was successfull the result argument must be evaluted to the final result of the operation (a type supported by the ConstExpression)</returns>
        protected abstract bool Operation(object left, object right, out object result);

        /// <summary>
        /// left operand of this expression.
        /// </summary>
        public IExpression Left
        {
            get
            {
                return left;
            }
            set
            {
                // The property rejects null, but Remove writes the fields directly, so they can
                // still become null there.
                if (value != null)
                {
                    left = value;
                }
                else
                {
                    // Inside the setter this gives the accessor name "set_Left" as the parameter
                    // name.
                    MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new ArgumentNullException(method.Name, Resources.ArgumentNullException);
                }
            }
        }
        /// <summary>
        /// right operand of this expression.
        /// </summary>
        public IExpression Right
        {
            get
            {
                return right;
            }
            set
            {
                if (value != null)
                {
                    right = value;
                }
                else
                {
                    MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new ArgumentNullException(method.Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// a string representation of the complete expression
        /// </summary>
        public virtual string ValueString
        {
            get
            {
                if (left != null && right != null)
                {
                    // Each operand is bracketed so nesting survives as text: left "1", right "2"
                    // and op "+" give "(1)+(2)".
                    return "(" + left.ValueString + ")" + op + "(" + right.ValueString + ")";
                }
                else
                {
                    return string.Empty;
                }

            }
        }

        /// <summary>
        /// The operator of this expression. Must not be null.
        /// </summary>
        public string Operator
        {
            get
            {
                return op;
            }
            protected set
            {
                if (value != null)
                {
                    op = value;
                }
                else
                {
                    MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new ArgumentNullException(method.Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// tries to evaluate this expression. If both operand (left and right) are ConstExpressions the Operation() method is called.
        /// If success in this case a new ConstExpression containing the result is returned. If the operands are not ConstExpressions 
        /// or conversion fails or evaluation returnes false the original object is returned.
        /// </summary>
        public virtual IExpression Evaluate()
        {
            // Stays this when an operand is not constant or Operation returns false.
            IExpression result = this;
            // Operands are evaluated first and written back, so subtrees that folded stay folded
            // even when this node cannot.
            Left = Left.Evaluate();
            Right = Right.Evaluate();

            // The type check is exact, so a subclass of ConstExpression is not folded here.
            if (Left.GetType() == typeof(ConstExpression) && Right.GetType() == typeof(ConstExpression))
            {
                ConstExpression left = (ConstExpression)Left;
                ConstExpression right = (ConstExpression)Right;

                object res;
                if (Operation(left.Value, right.Value, out res))
                {
                    result = new ConstExpression() { Value = res };
                }
            }

            return result;
        }

        /// <summary>
        /// searches the object recursiv. This means this expression looks in its left child and in its
        /// right child for this object. The result is an OR combination of the results.
        /// </summary>
        /// <param name="operand">object to search for</param>
        /// <returns>true if object found</returns>
        public virtual bool Contains(object operand)
        {

            // Fields can be null after Remove, so each side is checked before it is searched.
            if (left == null && right == null)
            {
                return false;
            }

            if (right == null)
            {
                return left.Contains(operand);
            }

            if (left == null)
            {
                return right.Contains(operand);
            }
            else
            {
                return left.Contains(operand) || right.Contains(operand);
            }
        }


        /// <summary>
        /// removes the dedicated object from this expression. If the object is found in the left or right 
        /// operand right of the operator, the operand is removed and the remaining operand is returned. 
        /// This means the resulting operand can be ConstExpression or BracketExpression depending on 
        /// the input expression.
        /// If the object is not found within the operand this object is returned. The object is searched 
        /// recursivly in all child objects.
        /// </summary>
        /// <param name="operand">object to remove</param>
        /// <returns>the binary expression without the dedicated object</returns>
        public virtual IExpression Remove(object operand)
        {
            // Left is searched before right. An operand present on both sides loses only its left
            // occurrence per call.
            if (left != null && left.Contains(operand))
            {
                    left = left.Remove(operand);
            }
            else if (right != null && right.Contains(operand))
            {
                    right = right.Remove(operand);
            }
            else
            {
                return this;
            } 


            // Returning null lets the parent drop this node entirely. A single remaining side
            // replaces this node, wrapped in a BracketExpression.
            if (left == null && right == null)
            {
                return null;
            }
            if (left == null)
            {
                return new BracketExpression() { Expression = right };
            }
            if (right == null)
            {
                return new BracketExpression() { Expression = left };
            }

            // Both sides remain because the removal happened deeper in a child.
            return this;
        }
    }
}
