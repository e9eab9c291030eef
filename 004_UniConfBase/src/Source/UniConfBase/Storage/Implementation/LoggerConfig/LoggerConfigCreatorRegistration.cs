using System.Runtime.CompilerServices;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// Registers the configuration creators with their factories when the library is loaded.
    /// </summary>
    internal static class LoggerConfigCreatorRegistration
    {
        /// <summary>
        /// The factory takes the first creator that can handle a logger: the SSL creator comes before
        /// TransportCreatorEx, which (through its base TransportCreator) accepts any logger.
        /// </summary>
        [ModuleInitializer]
        internal static void Register()
        {
            LoggerConfigCreatorFactory<ITransportCreator>.Register(new SslTransportCreator());
            LoggerConfigCreatorFactory<ITransportCreator>.Register(new TransportCreatorEx());
        }
    }
}
