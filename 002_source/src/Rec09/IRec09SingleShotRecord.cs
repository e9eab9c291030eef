/*
 * Wrapper for a single-shot record that derives straight from IRec09Record. It maps five values of
 * the underlying record: three byte fields, an int Length and a string Name.
 */
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public class IRec09SingleShotRecord : IRec09Record
    {
        internal IRec09SingleShotRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
            : base(record)
        {
        }
        /// <summary>
        /// Assignment, Identifier and ShotType are bytes, so each holds 0..255. Wider values must
        /// be cast by the caller, and an unchecked cast keeps only their low 8 bits.
        /// </summary>
        public byte Assignment { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
        public byte Identifier { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
        public byte ShotType { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
        public int Length { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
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
