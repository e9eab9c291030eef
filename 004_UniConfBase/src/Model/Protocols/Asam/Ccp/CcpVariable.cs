
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{

    /// <summary>
    /// Represents a CCP variable.
    /// </summary>
    public class CcpVariable : Measurement
    {
        /// <summary>
        /// Initializes a new <see cref="CcpVariable"/> instance.
        /// </summary>
        public CcpVariable() { }
    }
}
