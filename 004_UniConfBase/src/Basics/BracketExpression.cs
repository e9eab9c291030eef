/*
 * Parenthesised node for arithmetic or boolean context. Its inner expression can sit either in its
 * own Value or in the inherited Expression, and Value wins whenever it is set.
 * AbstractBinaryExpression.Remove builds brackets through Expression. Evaluation unwraps to the
 * inner constant once the content folds completely; otherwise the bracket stays, holding its
 * partly evaluated content.
 */
using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// expression in brackets (for arithmetic or boolean context)
    /// </summary>
    public class BracketExpression : AbstractUnaryExpression, IArithExpression, IBoolExpression
    {
        private IExpression value;

        /// <summary>
        /// default constructor
        /// </summary>
        public BracketExpression()
            : base()
        {
        }

        public IExpression Value
        {
            get
            {
                return value;
            }
            set
            {
                if (value != null)
                {
                    this.value = value;
                }
                else
                {
                    MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new ArgumentNullException(method.Name, Resources.ArgumentNullException);
                }
            }
        }

        public override string ValueString
        {
            get
            {
                // With Value set, the text is the content in brackets; otherwise the inherited
                // form applies, which with no operator has the same "(...)" shape.
                if (value != null)
                {
                    return "(" + value.ValueString + ")";
                }
                else
                {
                    return base.ValueString;
                }
            }
        }

        /// <summary>
        /// evalutes the epxression. If the evaluated inner elemment is a ConstExpression this is returned,
        /// else this BracketExpression
        /// </summary>
        public override IExpression Evaluate()
        {
            IExpression result = (value != null ? value : this.Expression).Evaluate();
            // A folded constant is returned directly, dropping the bracket. Anything else is
            // written back into the slot it came from, so the simplified subtree is kept.
            if (result.GetType() != typeof(ConstExpression))
            {
                if (value != null)
                {
                    this.value = result;
                }
                else
                {
                    Expression = result;
                }
                result = this;
            }
            return result;
        }
    }
}
