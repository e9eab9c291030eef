namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    /// <summary>
    /// Class for creating specific instances of <see cref="IProjectStorage"/>
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public sealed class ProjectStorageFactory : StorageFactory<IProjectStorage>
    {
        /// <summary>
        /// Private construction to avoid instantiating
        /// </summary>
        private ProjectStorageFactory()
        {
        }
    }
}
