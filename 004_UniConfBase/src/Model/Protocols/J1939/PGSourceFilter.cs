namespace DE.Velmerix.UniConf.Base.Model.Protocols.J1939
{
    /// <summary>
    /// J1939 filter on the source address only.
    /// </summary>
    public class PGSourceFilter : PGFilter
    {
        public PGSourceFilter()
            : base()
        {
        }

        /// <summary>
        /// This class has no fields of its own, so the PGFilter copy covers its whole state.
        /// </summary>
        public override object DeepClone()
        {
            PGSourceFilter clone = new PGSourceFilter();
            DeepCloneFields(clone);
            return clone;
        }
    }
}
