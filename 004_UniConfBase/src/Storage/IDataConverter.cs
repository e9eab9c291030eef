using System;
using System.Collections.ObjectModel;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Storage.Events;
using DE.Velmerix.UniConf.Base.Storage.Implementation;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for the conversion / preparation of files needed to program / configure a
    /// target etc.
    /// </summary>
    public interface IDataConverter : IDisposable
    {
        /// <summary>
        /// Event to inform about the progress of the conversion
        /// </summary>
        event EventHandler<ProgressEventArgs> Progress;

        /// <summary>
        /// Event to inform about the succeeded conversion
        /// </summary>
        event EventHandler<MessageEventArgs> Message;

        /// <summary>
        /// Address to the destination
        /// </summary>
        Uri Address { get; }

        /// <summary>
        /// Read-only version of this converter; unlike Configure and Transfer it takes no logger.
        /// </summary>
        VelmerixVersion Version { get; }

        /// <summary>
        /// Tells if this preparator can prepare whether program nor config for the given 
        /// target.
        /// </summary>
        /// <param name="location">target</param>
        /// <returns>true, if possible</returns>
        bool CanHandle(Uri location);

        /// <summary>
        /// Configures the converter with the given collection of logger
        /// <param name="logger"> Logger setup For The Preparation </param>
        /// <returns>True if successful, false if otherwise.</returns>
        /// </summary>
        bool Configure(Collection<IDataLogger> logger);

        /// <param name="logger"> Call this, if the last logger data are transfered </param>
        /// <returns>True if successful, false if otherwise.</returns>
        bool EndLogger(Collection<IDataLogger> logger);

        /// <summary>
        /// Starts the preparation, must be config prior this call.
        /// </summary>
        /// <returns>True if successful, false if otherwise.</returns>
        bool Start();

        /// <summary>
        /// Counterpart of Start; the bool reports whether stopping succeeded. The interface is also
        /// IDisposable, so stopping the conversion and disposing the converter are separate steps,
        /// and a stopped converter still has to be disposed.
        /// </summary>
        bool StopConversion();

        /// <summary>
        /// Transfer a single Logger Config
        /// </summary>
        /// <remarks>An Exception will be thrown, when there happens an Error any where.</remarks>
        /// <param name="data">Logger Data</param>
        /// <param name="type">Config Type of the Logger Data</param>
        /// <param name="logger"> Logger setup For The Preparation </param>
        /// <returns>True if successful, false if otherwise.</returns>
        bool Transfer(IDataLogger logger, byte[] data, ConfigurationType type);

        /// <summary>
        /// Transfer a Logger Config
        /// </summary>
        /// <remarks>An Exception will be thrown, when there happens an Error any where.</remarks>
        /// <param name="data">Logger Data</param>
        /// <param name="type">Config Type of the Logger Data</param>
        /// <param name="logger"> Logger setup For The Preparation </param>
        /// <returns>True if successful, false if otherwise.</returns>
        bool Transfer(Collection<IDataLogger> logger, byte[] data, ConfigurationType type);
    }
}
