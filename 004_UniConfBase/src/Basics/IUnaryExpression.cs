namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// an expression with one operand
    /// </summary>
    public interface IUnaryExpression : IExpression
    {
        /// <summary>
        /// the operand of this expression
        /// </summary>
        IExpression Expression { get; }

        /// <summary>
        /// the operator of this expression
        /// </summary>
        string Operator { get; }
    }
}
