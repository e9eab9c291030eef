using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for the Preparation of files needed to
    /// program a device or to configure a device.
    /// </summary>
    /// <remarks>
    /// created: 18.11.14
    /// last change: 18.11.14
    /// </remarks>
    public interface IConfigCreator
    {
        /// <summary>
        /// it provides the information about the version of this Preparator
        /// </summary>
        VelmerixVersion ConfigVersion { get; }

        /// <summary>
        /// it provides a flag to guide the creation of this creator to prepare direct after
        /// creating the config
        /// </summary>
        bool ImmediateUpdate { get; set; }

        /// <summary>
        /// Tells if this configCreator can prepare whether program nor config for the given logger
        /// </summary>
        /// <param name="dataLogger">asked logger</param>
        /// <returns>true, if possible</returns>
        bool CanHandle(IDataLogger dataLogger);

 
        /// <summary>
        /// Writes to the target named by output. It returns void, unlike CanHandle, so failure can
        /// only surface as an exception.
        /// </summary>
        void WriteConfiguration(string output);
    }
}
