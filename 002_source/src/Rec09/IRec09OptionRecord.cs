/*
 * Intermediate wrapper for option records, such as the counter and time-adjustment records, that
 * adds no values of its own. Its internal constructor hands the native record to IRec09Record, and
 * its Dispose continues the base chain.
 */
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public class IRec09OptionRecord : IRec09Record
    {
        internal IRec09OptionRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
            : base(record)
        {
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
