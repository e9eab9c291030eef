using System.Xml.Serialization;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals
{
    /// <summary>
    /// Class represents a virtual device using raw signals of system. Each System device contains
    /// one <see cref="Interfaces.IInterface"/> of the same type as system signal.
    /// </summary>
    public class SystemDevice : AbstractDevice
    {
        /// <summary>
        /// Adds nothing to AbstractDevice, so BusType reports Unknown.
        /// </summary>
        public SystemDevice()
        {
        }
    }
}
