/*
 * Declares a transport-creator factory that only this assembly can construct.
 */
namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    public sealed class TransportCreatorFactory : LoggerConfigCreatorFactory<ITransportCreator>
    {
        internal TransportCreatorFactory()
        {
        }
    }
}
