using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for configuration storages 
    /// </summary>
    public interface IConfigStorage: IStorage
    {
        /// <summary>
        /// Load configuration from storage
        /// </summary>
        /// <returns>the loaded configuration or null if failed</returns>
        RecordingConfiguration Load();
        /// <summary>
        /// Write configuration
        /// </summary>
        /// <param name="config">configuration</param>
        /// <returns>succesfull or not</returns>
        bool Write(RecordingConfiguration config);
    }
}
