namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    /// <summary>
    /// Class for creating specific instances of <see cref="IDataStorage"/>
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public sealed class DataStorageFactory : StorageFactory<IDataStorage>
    {
        /// <summary>
        /// Private construction to avoid instantiating
        /// </summary>
        private DataStorageFactory()
        {
        }
    }
}
