namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    /// <summary>The segment page.</summary>
    public class SegmentPage
    {
        /// <summary>Initializes a new instance of the <see cref="SegmentPage"/> class.</summary>
        public SegmentPage()
        {
        }

#pragma warning disable 1591
        /// <summary>
        /// Source is left null by the constructor and can only be set inside this assembly.
        /// </summary>
        public AccessType AccessType { get; set; }

        public byte InitSegment { get; set; }

        public byte Number { get; set; }

        public AccessType ReadAccess { get; set; }

        public SegmentPage Source { get; internal set; }

        public AccessType WriteAccess { get; set; }

#pragma warning restore 1591
    }
}
