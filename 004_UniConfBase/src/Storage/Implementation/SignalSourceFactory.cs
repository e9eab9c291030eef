namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    /// <summary>
    /// Class for creating specific instances of <see cref="ISignalSource"/>
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public sealed class SignalSourceFactory : StorageFactory<ISignalSource>
    {
        /// <summary>
        /// Private construction to avoid instantiating
        /// </summary>
        private SignalSourceFactory()
        {
        }
    }
}
