using System;

namespace DE.Velmerix.UniConf.Base.Storage.Events {
    /// <summary>
    /// Event to sent additional information while loading a project.
    /// </summary>
    public class ProjectLoadEventArgs : EventArgs {
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public string Configuration { get; set; }

        /// <summary>
        /// Gets or sets the data logger.
        /// </summary>
        /// <value>
        /// The data logger.
        /// </value>
        public string DataLogger { get; set; }

        /// <summary>
        /// Gets or sets the transport configuration.
        /// </summary>
        /// <value>
        /// The transport configuration.
        /// </value>
        public string TransportConfiguration { get; set; }
    }
}
