namespace DE.Velmerix.UniConf.Base.Model.Protocols.J1939
{
    /// <summary>
    /// Common base of the J1939 parameter group filters: the source address range and the transport protocol.
    /// </summary>
    public abstract class PGFilter : AbstractFilter
    {
        protected PGFilter()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the first source address.
        /// </summary>
        public int Source { get; set; }

        /// <summary>
        /// Gets or sets the last source address.
        /// </summary>
        public int SourceLast { get; set; }

        /// <summary>
        /// Gets or sets whether only the given source addresses pass (otherwise any source).
        /// </summary>
        public bool SpecificSource { get; set; }

        /// <summary>
        /// Gets or sets whether groups sent by transport protocol pass too.
        /// </summary>
        public bool TransportProtocol { get; set; }

        /// <summary>
        /// Copies the source range and both flags after the base fields. Subclasses call this first
        /// and then copy their own fields onto the same clone, which must derive from PGFilter.
        /// </summary>
        protected override void DeepCloneFields(object clone)
        {
            base.DeepCloneFields(clone);

            PGFilter filter = (PGFilter)clone;
            filter.Source = this.Source;
            filter.SourceLast = this.SourceLast;
            filter.SpecificSource = this.SpecificSource;
            filter.TransportProtocol = this.TransportProtocol;
        }
    }
}
