namespace DE.Velmerix.UniConf.Base.Model {
    /// <summary>
    /// General measure bus instance
    /// </summary>
    public abstract class AbstractMeasureBus : IMeasureBus {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractMeasureBus"/> class.
        /// </summary>
        /// <param name="busType">Type of the bus.</param>
        protected AbstractMeasureBus(eMeasureBusType busType) => this.BusType = busType;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the immutable identifier.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public uint Id { get; set; }

        /// <summary>
        /// Gets the type of the bus.
        /// </summary>
        /// <value>
        /// The type of the bus.
        /// </value>
        public eMeasureBusType BusType { get; }
    }
}
