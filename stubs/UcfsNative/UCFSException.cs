// Stands in for the errors of the native UCFS library. A native C++ exception reaches managed callers of the
// C++/CLI wrappers as an SEHException, so the stand-in's errors are SEHExceptions too.
using System.Runtime.InteropServices;

namespace de.velmerix.lib.UCFS
{
    public class UCFSException : SEHException
    {
        public UCFSException(string message)
            : base(message)
        {
        }
    }
}
