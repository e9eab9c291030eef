namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    /// <summary>
    /// Class for creating specific instances of <see cref="ISummaryStorage"/>
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public sealed class SummaryStorageFactory : StorageFactory<ISummaryStorage>
    {
        /// <summary>
        /// Private construction to avoid instantiating
        /// </summary>
        private SummaryStorageFactory()
        {
        }
    }
}
