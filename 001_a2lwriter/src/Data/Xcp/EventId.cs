/*
 * Abstract base for CAN event ids, holding the parsed event number.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public abstract class EventId : AbstractElement
    {
        internal EventId() { }

        #region public properties
        public uint Number { get; set; }
        #endregion
    }
}
