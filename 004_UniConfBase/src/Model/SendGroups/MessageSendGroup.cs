namespace DE.Velmerix.UniConf.Base.Model.SendGroups
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// The message send group
    /// </summary>
    public class MessageSendGroup : AbstractSendGroup
    {
        /// <summary>
        /// Backfield
        /// </summary>
        private Collection<Sequence> sequence;
        
        public MessageSendGroup()
        {
            // Created once and exposed without a setter, so the collection is never null and
            // callers change it in place.
            this.sequence = new Collection<Sequence>();
        }

        /// <summary>
        /// Gets the sequence.
        /// </summary>
        public Collection<Sequence> Sequence
        {
            get { return this.sequence; }
        }
    }
}
