/*
 * Wrapper for an XCP element record. Scalar properties map one record value each, XcpType goes
 * through the inherited GetSignalType and SetSignalType, and the address pair is written only
 * through SetAddress.
 */
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public class IRec09XcpElementRecord : IRec09ProtocolRecord
    {
        internal IRec09XcpElementRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
            : base(record)
        {
        }
        /// <summary>
        /// Address and AddressExtension have getters only; SetAddress writes both under these same
        /// names in one call.
        /// </summary>
        public uint Address { get { return this.Record.Get<uint>(); } }
        public byte AddressExtension { get { return this.Record.Get<byte>(); } }
        public int BitOffset { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int SignalAssignment { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int Size { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public bool EventBasedSource { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool UsePrevious { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
        /// <summary>
        /// Holds any IRec09SignalType, for instance one made by the provider's
        /// CreateBitFieldSignalType, CreateByteFieldSignalType or CreateFloatSignalType.
        /// </summary>
        public IRec09SignalType XcpType { get { return this.GetSignalType<IRec09SignalType>(); } set { this.SetSignalType(value); } }
        /// <summary>
        /// Address is written before the extension, so if the first Set throws, the extension is
        /// not written.
        /// </summary>
        public void SetAddress(uint address, byte extension)
        {
            this.Record.Set(address, "Address");
            this.Record.Set(extension, "AddressExtension");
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
