namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// an expression with an operand left and right of the operator
    /// </summary>
    public interface IBinaryExpression : IExpression
    {
        /// <summary>
        /// left operand of this expression
        /// </summary>
        IExpression Left { get; }

        /// <summary>
        /// right operand of this expression
        /// </summary>
        IExpression Right { get; }

        /// <summary>
        /// the operator of this expression
        /// </summary>
        string Operator { get; }
    }
}
