/*
 * Network-interface record wrapper derived from IRec09InterfaceRecord. Each property reads or
 * writes one value of the underlying record through Record.Get and Record.Set, with no checks in
 * between.
 */
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public class IRec09NetIfRecord : IRec09InterfaceRecord
    {
        internal IRec09NetIfRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
            : base(record)
        {
        }
        /// <summary>
        /// CustomMac and CustomMtu are stored as separate booleans beside MacAddress and Mtu; this
        /// class does not tie one to the other.
        /// </summary>
        public bool CustomMac { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool CustomMtu { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        /// <summary>
        /// Addresses, gateway, mask and MAC are raw byte arrays passed through unchanged, so their
        /// lengths are not checked here.
        /// </summary>
        public byte[] Ipv4Address { get { return this.Record.Get<byte[]>(); } set { this.Record.Set(value); } }
        public byte[] Ipv4Gw { get { return this.Record.Get<byte[]>(); } set { this.Record.Set(value); } }
        public byte[] Ipv4Mask { get { return this.Record.Get<byte[]>(); } set { this.Record.Set(value); } }
        public byte[] MacAddress { get { return this.Record.Get<byte[]>(); } set { this.Record.Set(value); } }
        public int Ipv4Mode { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        /// <summary>
        /// ushort limits the MTU to 0..65535.
        /// </summary>
        public ushort Mtu { get { return this.Record.Get<ushort>(); } set { this.Record.Set(value); } }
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
