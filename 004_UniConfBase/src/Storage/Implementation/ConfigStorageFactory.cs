namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    /// <summary>
    /// Class for creating specific instances of <see cref="IConfigStorage"/>
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public sealed class ConfigStorageFactory : StorageFactory<IConfigStorage>
    {
        /// <summary>
        /// Private construction to avoid instantiating
        /// </summary>
        private ConfigStorageFactory()
        {
        }
    }
}
