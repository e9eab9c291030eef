namespace DE.Velmerix.UniConf.Base.Model.Protocols.J1939
{
    /// <summary>
    /// J1939 filter on ranges of parameter group numbers, destination and source addresses.
    /// </summary>
    public class PGRangeFilter : PGFilter
    {
        public PGRangeFilter()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the first destination address.
        /// </summary>
        public int Destination { get; set; }

        /// <summary>
        /// Gets or sets the last destination address.
        /// </summary>
        public int DestinationLast { get; set; }

        /// <summary>
        /// Gets or sets the first parameter group number.
        /// </summary>
        public int Pgn { get; set; }

        /// <summary>
        /// Gets or sets the last parameter group number.
        /// </summary>
        public int PgnLast { get; set; }

        /// <summary>
        /// Gets or sets whether only the given destination addresses pass (otherwise any destination).
        /// </summary>
        public bool SpecificDestination { get; set; }

        /// <summary>
        /// Gets or sets whether only the given parameter group numbers pass (otherwise any group).
        /// </summary>
        public bool SpecificPgn { get; set; }

        /// <summary>
        /// Creates one new filter and lets the DeepCloneFields chain fill it, so every class level
        /// copies its fields onto that single instance.
        /// </summary>
        public override object DeepClone()
        {
            PGRangeFilter clone = new PGRangeFilter();
            DeepCloneFields(clone);
            return clone;
        }

        /// <summary>
        /// Base fields are copied first. The cast requires a PGRangeFilter clone, which DeepClone
        /// supplies.
        /// </summary>
        protected override void DeepCloneFields(object clone)
        {
            base.DeepCloneFields(clone);

            PGRangeFilter filter = (PGRangeFilter)clone;
            filter.Destination = this.Destination;
            filter.DestinationLast = this.DestinationLast;
            filter.Pgn = this.Pgn;
            filter.PgnLast = this.PgnLast;
            filter.SpecificDestination = this.SpecificDestination;
            filter.SpecificPgn = this.SpecificPgn;
        }
    }
}
