namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Creator of a logger's transport configuration (when and how the logger sends its data).
    /// </summary>
    public interface ITransportCreator : IConfigCreator
    {
    }
}
