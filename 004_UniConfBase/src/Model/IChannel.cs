using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for measurement channels
    /// </summary>
    public interface IChannel: ISignal
    {
        /// <summary>
        /// Group
        /// </summary>
        IGroup Group { get; set; }
        /// <summary>
        /// Measurement rate for channel
        /// </summary>
        uint Rate { get; set; }
    }
}
