using System;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for project summary storages
    /// </summary>
    public interface ISummaryStorage : IStorage, IDisposable
    {
        /// <summary>
        /// Load project summary from storage
        /// </summary>
        /// <returns>the loaded summary</returns>
        ProjectSummary Load();
        /// <summary>
        /// Write project summary
        /// </summary>
        /// <param name="summary">summary</param>
        /// <returns>successful or not</returns>
        bool Write(ProjectSummary summary);
    }
}
