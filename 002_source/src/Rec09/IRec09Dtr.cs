using System;
using System.Reflection;
using System.Runtime.InteropServices;
using de.velmerix.lib.UCFS.Rec09Lib;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> time interval wrapper classes.
  /// </summary>
  public partial class IRec09TimeInterval : IDisposable
  {
    private de.velmerix.lib.UCFS.Rec09Lib.IRec09TimeInterval interval;
    /// <summary>
    /// <c>hide</c> Initializes a new instance of the IRec09TimeInterval class.
    /// </summary>
    /// <param name="timeInterval">
    /// <c>containing</c> <c>UcfsClr</c>.
    ///   *Unknown*
    /// </param>
    internal IRec09TimeInterval(de.velmerix.lib.UCFS.Rec09Lib.IRec09TimeInterval timeInterval)
    {
      // A null native interval is rejected. Reflection supplies the parameter name "timeInterval",
      // and the message is empty.
      if (timeInterval == null)
      {
        throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, string.Empty);
      }
      else
      {
        this.interval = timeInterval;
        // Keeps this object reachable until the constructor has stored the field.
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// Gets a native pointer to the native TimeInterval.
    /// </summary>
    ///
    internal virtual de.velmerix.lib.UCFS.Rec09Lib.IRec09TimeInterval TimeInterval
    {
      get
      {
        return this.interval;
      }
    }
    /// <param name="A_0">
    /// <c>containing</c> <c>mscorlib</c>.<c>bool</c>
    ///   *Unknown*
    /// </param>
    /// <returns>
    /// <c>mscorlib</c>.<c>void</c>
    /// </returns>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
      // Only an explicit Dispose runs private cleanup; the finalizer path does nothing here.
      if (A_0)
      {
        this.__CleanupPrivate();
      }
    }
    public void Dispose()
    {
      this.Dispose(true );
      // Dispose(true) has already run, so the finalizer is suppressed to avoid a second cleanup.
      // KeepAlive keeps this reachable until both calls finish.
      GC.SuppressFinalize(this );
      GC.KeepAlive(this );
    }
  }
}
