using System;

namespace DE.Velmerix.UniConf.Base.Storage.Events {
    /// <summary>
    ///     Message event arguments.
    /// </summary>
    public class MessageEventArgs : StorageEventArgs {
        /// <summary>
        /// The constructor and all setters are internal, so only this assembly creates and fills
        /// the event and handlers only read it. SourceTime and Time are set separately and may
        /// differ.
        /// </summary>
        internal MessageEventArgs() {
        }

        /// <summary>
        ///     Gets the severity level of the message.
        /// </summary>
        /// <remarks>
        ///     This should be a log level (see Microsoft.Extensions.Logging.Microsoft.Extensions.Logging.LogLevel).
        /// </remarks>
        /// <value>
        ///     The severity level of the message.
        /// </value>
        public int Level { get; internal set; }

        /// <summary>
        ///     Gets the message.
        /// </summary>
        /// <value>
        ///     The message.
        /// </value>
        public string Message { get; internal set; }

        /// <summary>
        ///     Gets the message source.
        /// </summary>
        /// <value>
        ///     The message source.
        /// </value>
        public string MessageSource { get; internal set; }

        /// <summary>
        ///     Gets the time corresponding to the source of the message.
        /// </summary>
        /// <value>
        ///     The time corresponding to the source of the message.
        /// </value>
        public DateTime SourceTime { get; internal set; }

        /// <summary>
        ///     Gets the time when the message occoured.
        /// </summary>
        /// <value>
        ///     The time when the message occoured.
        /// </value>
        public DateTime Time { get; internal set; }
    }
}
