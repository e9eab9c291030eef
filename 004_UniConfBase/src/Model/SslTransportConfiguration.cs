using DE.Velmerix.UniConf.Base.Storage;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Represents a Configuration for the SSL transport layer
    /// </summary>
    /// <seealso cref="TransportConfiguration" />
    public class SslTransportConfiguration : TransportConfiguration
    {
        /// <summary>
        /// Gets the XbcpSetNegotiationCommand.
        /// </summary>
        /// <value>The XbcpSetNegotiationCommand</value>
        public IStorageServer Negotiation { get; set; }
    }
}
