using System;
using System.IO;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for measurement data output
    /// </summary>
    public interface IDataStorage : IStorage, IDisposable
    {
        /// <summary>
        /// Indicator if this storage has the ability to clear all recorded data
        /// </summary>
        bool CanClear { get; }
        /// <summary>
        /// Indicator if this storage has the ability to prepare for new data
        /// </summary>
        bool CanPrepare { get; }
        /// <summary>
        /// The capacity of this storage in bytes. (negative values are not allowed)
        /// </summary>
        long Capacity { get; }
        /// <summary>
        /// Indicator if this storage has a capacity
        /// </summary>
        bool HasCapacity { get; }

        /// <summary>
        /// Clears all recorded data from this storage. It removes every file in the compare device measurement folder!
        /// </summary>
        void Clear();

        /// <summary>
        /// Open a measurement file at the defined path into a stream with defined file access.
        /// </summary>
        /// <param name="location">full pathname of the file to open</param>
        /// <param name="access">file access (e.g. FileAccess.Read or FileAccess.Write)</param>
        /// <returns>The opened File as a stream</returns>
        Stream Open(Uri location, FileAccess access);
        /// <summary>
        /// Prepare the File container for reception of new data. The method tells the repository how much space is needed for the data transfer
        /// </summary>
        /// <param name="size">The size of a new upcoming shipment</param>
        /// <param name="serialNum">serial number of the device</param>
        void Prepare(long size, string serialNum);

        /// <summary>
        /// Write a File into the storage. 
        /// Regarding the Server Implementation:
        /// For data sets greater than 8MB, this method must not be used. 
        /// Use "BeginSendFile" and "EndSendFile" instead.
        /// </summary>
        /// <param name="inStream">inStream</param>
        /// <param name="location">Type of the data</param>
        void Write(Stream inStream, Uri location);
    }
}
