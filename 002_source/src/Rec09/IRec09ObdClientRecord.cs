/*
 * Wrapper for an OBD client record, derived from IRec09ProtocolRecord. Typed properties map single
 * values of the underlying record, and SetEcuAddress edits one slot of the array stored under the
 * name EcuAddresses. FrameType uses IRec09ObdFrameType.
 */
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public class IRec09ObdClientRecord : IRec09ProtocolRecord
    {
        internal IRec09ObdClientRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
            : base(record)
        {
        }
        public int ClientNumber { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int NAr { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int NCr { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int P2CanMax { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int P2StarCanMax { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int Source { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int Trigger { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public bool ForceEobdCompliance { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool ForceMaxPdu { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool ForceSingleRequest { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool LogSupportedParams { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool StayActive { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public IRec09ObdFrameType FrameType { get { return this.Record.Get<IRec09ObdFrameType>(); } set { this.Record.Set(value); } }
        /// <summary>
        /// Read, change and write back: the array stored under EcuAddresses is fetched, or an
        /// eight-slot zero array is used when none is stored yet. The slot at index is set and the
        /// whole array is written again, so the change is kept whether or not Get returned a copy.
        /// On a fresh record SetEcuAddress(2, 5) stores {0, 0, 5, 0, 0, 0, 0, 0}. An index below 0
        /// or past the array's end throws IndexOutOfRangeException, and nothing is written.
        /// </summary>
        public void SetEcuAddress(int index, int address)
        {
            int[] addresses = this.Record.Get<int[]>("EcuAddresses") ?? new int[8];
            addresses[index] = address;
            this.Record.Set(addresses, "EcuAddresses");
        }
        private void __dtor()
        {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.__dtor();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
