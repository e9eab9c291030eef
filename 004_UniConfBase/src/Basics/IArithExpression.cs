namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// an expression with a numeric result
    /// </summary>
    public interface IArithExpression : IExpression
    {
    }
}
