/*
 * Partial wrapper for a counter record, derived from IRec09OptionRecord. It holds a native counter
 * object that the internal virtual Counter property returns, and its Dispose joins the base
 * disposal chain.
 */
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public partial class IRec09CounterRecord : IRec09OptionRecord
    {
        private de.velmerix.lib.UCFS.Rec09Lib.IRec09CounterRecord counter;

        internal virtual de.velmerix.lib.UCFS.Rec09Lib.IRec09CounterRecord Counter
        {
            get
            {
                return this.counter;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // base.Dispose(true) is in finally, so it runs even when __dtor throws.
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
