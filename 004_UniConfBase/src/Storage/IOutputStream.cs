using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Storage
{
    public enum LoggerOutputType
    {
        /// <summary>
        /// None is 0 and the default, so an output stream with no type set reads as None. Unlike
        /// ConfigurationType this is no Flags enum, and its values run 0 to 3 rather than as bits.
        /// </summary>
        None,
        Measurement,
        Firmware,
        Transport
    }
    /// <summary>
    /// Interface for logger configuration outputs
    /// </summary>
    public interface IOutputStream
    {
        /// <summary>
        /// Config Output Type of this OutputStream
        /// </summary>
        LoggerOutputType OutputType { get; set; }

        /// <summary>
        /// Configuartion Version of this OutputStream
        /// </summary>
        VelmerixVersion OutputVersion { get; }

        /// <summary>
        /// Provides a bool if this APs are capable of dealing with the given type of Output
        /// </summary>
        /// <param name="output">String, where this OutputStream can write to</param>
        /// <returns></returns>
        bool CanHandle(string output);

        /// <summary>
        /// Writes a stream of byte into this output
        /// </summary>
        /// <param name="values">bytes to write</param>
        /// <returns>Bytes written</returns>
        uint Write(byte[] values);
    }
}
