using System;
using System.IO;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Storage.Implementation;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for accessing a storage of logger files
    /// </summary>
    public interface IStorageAccessor : IDisposable
    {
        /// <summary>
        /// location of the storage
        /// </summary>
        Uri Location { get; }

        /// <summary>
        /// Prepare the storage for the given logger
        /// </summary>
        /// <param name="logger">logger</param>
        /// <returns>successful or not</returns>
        bool Prepare(IDataLogger logger);

        /// <summary>
        /// Prepare the storage for the given serial number
        /// </summary>
        /// <param name="serNr">serial number of the logger</param>
        /// <returns>successful or not</returns>
        bool Prepare(string serNr);

        /// <summary>
        /// Write a configuration of a logger
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="stream">content</param>
        /// <param name="type">type of configuration</param>
        /// <param name="direct">write directly</param>
        /// <param name="repository">write into the repository</param>
        /// <returns>successful or not</returns>
        bool Write(IDataLogger logger, Stream stream, ConfigurationType type, bool direct, bool repository);

        /// <summary>
        /// Write a data file of a logger
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="stream">content</param>
        /// <param name="filename">name of the file</param>
        /// <returns>successful or not</returns>
        bool WriteData(IDataLogger logger, Stream stream, string filename);

        /// <summary>
        /// Write a data file of a logger
        /// </summary>
        /// <param name="loggerSerNr">serial number of the logger</param>
        /// <param name="stream">content</param>
        /// <param name="filename">name of the file</param>
        /// <returns>successful or not</returns>
        bool WriteData(string loggerSerNr, Stream stream, string filename);

        /// <summary>
        /// Write a configuration into the repository
        /// </summary>
        /// <param name="stream">content</param>
        /// <param name="type">type of configuration</param>
        /// <param name="guid">identifier of the entry</param>
        /// <returns>successful or not</returns>
        bool WriteRepository(Stream stream, ConfigurationType type, string guid);

        /// <summary>
        /// Transfer a stream to the given path
        /// </summary>
        /// <param name="stream">content</param>
        /// <param name="path">target path</param>
        /// <returns>successful or not</returns>
        bool Transfer(Stream stream, string path);

        /// <summary>
        /// Indicator if the storage is local
        /// </summary>
        bool IsLocal { get; }
    }
}
