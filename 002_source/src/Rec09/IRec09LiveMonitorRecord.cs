/*
 * Record wrapper, derived from IRec09PCRecord, whose one value is a byte array read and written
 * through the underlying record. The native record given to the constructor goes to the base.
 */
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public class IRec09LiveMonitorRecord : IRec09PCRecord
    {
        internal IRec09LiveMonitorRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
            : base(record)
        {
        }
        /// <summary>
        /// No length or null check happens here; the array goes to Record.Set as given.
        /// </summary>
        public byte[] BinaryValue { get { return this.Record.Get<byte[]>(); } set { this.Record.Set(value); } }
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
