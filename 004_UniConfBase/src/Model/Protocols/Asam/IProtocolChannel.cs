/*
 * Protocol channel that ties a name and a measured signal to a DAQ list.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    /// <summary>
    /// Gerneral Protocoll slots
    /// </summary>
    public interface IProtocolChannel
    {
        #region Public propertys

        string Name { get; set; }
        DaqList List { get; set; }
        ISignal Signal { get; set; }

        #endregion
    }
}
