using System.Xml.Serialization;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals
{
    /// <summary>
    /// Class SystemMessage should represent a series for a <see cref="SystemDevice" /> if
    /// <see cref="NS.UniCAN">UniCAN</see> device have to be represented by a system device.
    /// </summary>
    public class SystemMessage : AbstractSeries
    {
        #region Constructors

        public SystemMessage()
            : base()
        {
        }

        #endregion Constructors

        /// <summary>
        /// Only code in the same assembly can set this. It is 0 until set.
        /// </summary>
        public uint SystemId
        {
            get;
            internal set;
        }
    }
}
