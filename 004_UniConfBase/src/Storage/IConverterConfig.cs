using System.Collections.ObjectModel;
using System.IO;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for measurement configuration storage
    /// </summary>
    public interface IConverterConfig
    {
        /// <summary>
        /// The collection of Loggers, that are added for Converting.
        /// </summary>
        ReadOnlyCollection<IDataLogger> Loggers { get; }

        /// <summary>
        /// Adds an logger for preparation.
        /// </summary>
        /// <param name="logger"> Logger - Prepared</param>
        bool Add(IDataLogger logger);

        /// <summary>
        /// Collection overload of Add; a single bool covers the whole batch, so it does not say
        /// which logger failed.
        /// </summary>
        bool Add(Collection<IDataLogger> logger);

        /// <summary>
        /// Checks if a Firmware is supported
        /// </summary>
        /// <param name="version">The Firmware Version of a logger.</param>
        /// <returns>True if supported, false if not</returns>
        bool CanHandle(VelmerixVersion version);

        /// <summary>
        /// Method to get the bytes of the Converter Config
        /// </summary>
        /// <returns>Returns the stream of the collected logger</returns>
        byte[] GetBytes();

        /// <summary>
        /// Counterpart of Add; the bool reports whether the removal succeeded.
        /// </summary>
        bool Remove(IDataLogger logger);

        /// <summary>
        /// provides the stream of the Object. Will point to the start of the stream
        /// </summary>
        /// <returns></returns>
        bool WriteTo(StreamWriter writer);

        /// <summary>
        /// Overload that writes raw bytes to a Stream rather than text through a StreamWriter.
        /// </summary>
        bool WriteTo(Stream stream);
    }
}
