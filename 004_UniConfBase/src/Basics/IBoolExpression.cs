namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// an expression with a boolean result
    /// </summary>
    public interface IBoolExpression : IExpression
    {
    }
}
