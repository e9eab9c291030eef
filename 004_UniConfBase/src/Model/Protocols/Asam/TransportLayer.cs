namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using DE.Velmerix.UniConf.Base.Basics;

    /// <summary>The transport layer.</summary>
    public abstract class TransportLayer
    {
        /// <summary>Initializes a new instance of the <see cref="TransportLayer"/> class.</summary>
        protected TransportLayer()
        {
            // Version starts as a default instance; Name and TransportLayerInstance start null.
            this.Version = new VelmerixVersion();
        }

        /// <summary>Gets or sets the name of the transport layer.</summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>Gets or sets the transport layer instance.</summary>
        /// <value>The transport layer instance.</value>
        public string TransportLayerInstance { get; set; }

        /// <summary>Gets the source.</summary>
        /// <value>The source.</value>
        public TransportLayer Source { get; internal set; }

        /// <summary>Gets or sets the version.</summary>
        /// <value>The version.</value>
        public VelmerixVersion Version { get; internal set; }

        /// <summary>Copies this instance.</summary>
        /// <returns>The copied transport layer.</returns>
        internal abstract TransportLayer Copy();

        /// <summary>Transfers the settings of the given transport layer to this instance.</summary>
        /// <param name="transport">The transport.</param>
        internal abstract void Transfer(TransportLayer transport);

        /// <summary>The copy.</summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        protected static void Copy(TransportLayer source, TransportLayer target)
        {
            // A null name stays null, since string.Copy would throw on it.
            target.Name = source.Name == null ? null : string.Copy(source.Name);
            // Version is rebuilt from its string so both layers do not share one instance;
            // TransportLayerInstance and Source are not copied here.
            target.Version = new DE.Velmerix.UniConf.Base.Basics.VelmerixVersion(source.Version.VersionString);
        }
    }
}
