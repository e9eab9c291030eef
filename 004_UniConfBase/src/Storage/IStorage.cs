using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Storage.Events;
using System;
using System.IO;
using ErrorEventArgs = DE.Velmerix.UniConf.Base.Storage.Events.ErrorEventArgs;


namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for all storages
    /// </summary>
    public interface IStorage
    {
        #region Eventhandler
        /// <summary>
        /// Event ist thrown when error occurred
        /// </summary>
        event EventHandler<ErrorEventArgs> ErrorEvent;
        
        /// <summary>
        /// Event is thrown on progress
        /// </summary>
        event EventHandler<ProgressEventArgs> ProgressEvent;
        #endregion
        
        /// <summary>
        /// Free-text comment kept with the storage; this interface puts no format or length rule on
        /// it.
        /// </summary>
        string Comment { get; set; }
        /// <summary>
        /// location of the storage (path to the directory where the files are stored)
        /// </summary>
        Uri Location { get; }
        /// <summary>
        /// Display name of the storage; it is not tied to Location, so renaming does not move the
        /// stored files.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Version of storage interface
        /// </summary>
        VelmerixVersion Version { get; set; }
        /// <summary>
        /// Checks if the path can be serttled
        /// </summary>
        /// <param name="filePath">the filepath which should be checked</param>
        /// <returns>true if filePath is a valid path for this storage</returns>
        bool CanHandle(string filePath);
        /// <summary>
        /// Checks if the stream-content can be used with this file extension
        /// </summary>
        /// <param name="stream">the stream which should be checked</param>
        /// <param name="fileName">the filename of the underlying container</param>
        /// <returns>true if stream is a valid stream for this storage</returns>
        bool CanHandle(Stream stream, string fileName);
    }
}
