/*
 * Abstract base for CAN DAQ list ids, holding the parsed list number.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public abstract class DaqListId : AbstractElement
    {
        internal DaqListId() { }

        #region public properties
        public uint Number { get; set; }
        #endregion
    }
}
