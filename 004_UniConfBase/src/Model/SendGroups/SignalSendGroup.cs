/*
 * A send group that owns a list of OutputEntries, each of which calculates its own message
 * sequences. The collection is created once, so only its contents can change.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace DE.Velmerix.UniConf.Base.Model.SendGroups
{
    public class SignalSendGroup : AbstractSendGroup
    {
        #region Constructors

        public SignalSendGroup()
            : base()
        {
            this.outEntries = new Collection<OutputEntries>();
        }

        #endregion Constructors

        #region Attributes

        private readonly Collection<OutputEntries> outEntries;

        #endregion Attributes

        public Collection<OutputEntries> OutEntries
        {
            get => this.outEntries;
        }
    }
}
