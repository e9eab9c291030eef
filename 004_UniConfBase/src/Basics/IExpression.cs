namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// an expression: a tree of operators and operands that can be evaluated
    /// </summary>
    public interface IExpression
    {
        /// <summary>
        /// a string representation of the complete expression
        /// </summary>
        string ValueString { get; }

        /// <summary>
        /// evaluates the expression as far as it can be. Returns a ConstExpression with the result if the
        /// expression could be evaluated completely, else the (partly evaluated) expression.
        /// </summary>
        IExpression Evaluate();

        /// <summary>
        /// searches the operand recursively
        /// </summary>
        /// <param name="operand">object to search for</param>
        /// <returns>true if object found</returns>
        bool Contains(object operand);

        /// <summary>
        /// removes the operand from the expression
        /// </summary>
        /// <param name="operand">object to remove</param>
        /// <returns>the expression without the operand, null if nothing is left</returns>
        IExpression Remove(object operand);
    }
}
