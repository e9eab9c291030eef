/*
 * Base for nodes with one operand. It holds the single child and an operator prefix, and builds
 * the text form as the operator followed by the child in brackets. Contains and Remove are
 * forwarded to the child. Evaluate is left to each subclass, and subclasses such as
 * ConstExpression replace the text form, Contains and Remove with their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Basics
{
    public abstract class AbstractUnaryExpression : IUnaryExpression
    {
        private IExpression expression;
        private string op;

        public virtual IExpression Expression
        {
            get
            {
                return expression;
            }
            set
            {
                // The child cannot be cleared through this setter; only Remove below can set the
                // field to null.
                if (value != null)
                {
                    expression = value;
                }
                else
                {
                    MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new ArgumentNullException(method.Name, Resources.ArgumentNullException);
                }
            }
        }

        public string Operator
        {
            get
            {
                return op;
            }
            set
            {
                // A null operator is accepted and stored as an empty string, unlike a null child,
                // which throws.
                if (value != null)
                {
                    op = value;
                }
                else
                {
                    op = string.Empty;
                }
            }
        }

        /// <summary>
        /// a string respresentation of the expression
        /// </summary>
        public virtual string ValueString
        {
            get
            {
                if (Expression != null)
                {
                    return op + "(" + expression.ValueString + ")";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public virtual bool Contains(object operand)
        {
            if (expression == null)
            {
                return false;
            }
            else
            {
                return expression.Contains(operand);
            }
        }

        public virtual IExpression Remove(object operand)
        {
            if (expression != null && expression.Contains(operand))
            {
                expression = expression.Remove(operand);
            }
            // When removing the operand empties the child, null is returned so that a parent
            // binary expression drops this node too. Otherwise this node stays in place with its
            // reduced child.
            return expression != null ? this : null;
        }

        /// <summary>
        /// default constructor
        /// </summary>
        protected AbstractUnaryExpression()
        {

        }

        public abstract IExpression Evaluate();

    }
}
