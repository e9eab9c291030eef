using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for project storages 
    /// </summary>
    public interface IProjectStorage: IStorage
    {
        /// <summary>
        /// Load Project from storage
        /// </summary>
        /// <returns>project object or null, if format is wrong, device is not reachable etc.</returns>
        Project Load();
        /// <summary>
        /// write a project to the underlaying project store
        /// </summary>
        /// <param name="project">project</param>
        /// <returns>successful or not</returns>
        bool Write(Project project);
    }
}
