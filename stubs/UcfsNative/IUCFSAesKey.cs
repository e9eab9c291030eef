// Stands in for the native UCFS AES key source (de.velmerix.lib.UCFS.IUCFSAesKey): it holds the function the
// wrapper hands over to deliver key and IV for a serial number. The stand-in does not encrypt (README), so the
// function is kept but not called.
using System;

namespace de.velmerix.lib.UCFS
{
    public class IUCFSAesKey
    {
        public IUCFSAesKey(IntPtr getKey)
        {
            this.GetKey = getKey;
        }

        public IntPtr GetKey { get; private set; }
    }
}
