using System;
using System.Reflection;
using System.Runtime.InteropServices;
using de.velmerix.lib.UCFS.Rec09Lib;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> objects that represent signal types.
  /// </summary>
  public partial class IRec09SignalType : IDisposable
  {
    private de.velmerix.lib.UCFS.Rec09Lib.IRec09SignalType impl;
    /// <summary>
    /// <c>hide</c> Initializes a new instance of the IRec09SignalType class.
    /// </summary>
    /// <param name="type">
    /// <c>containing</c> <c>UcfsClr</c>.
    ///   *Unknown*
    /// </param>
    internal IRec09SignalType(de.velmerix.lib.UCFS.Rec09Lib.IRec09SignalType type)
    {
      if (type == null)
      {
        // The parameter name is read by reflection, so the exception follows any rename of the
        // parameter.
        throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, string.Empty);
      }
      else
      {
        this.impl = type;
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// Gets the native implementation.
    /// </summary>
    ///
    internal virtual de.velmerix.lib.UCFS.Rec09Lib.IRec09SignalType Impl
    {
      get
      {
        return this.impl;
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
      // Cleanup runs only on an explicit dispose.
      if (A_0)
      {
        this.__CleanupPrivate();
      }
    }
    /// <summary>
    /// SuppressFinalize keeps any finalizer from running Dispose(false) once cleanup is done.
    /// KeepAlive holds the object until both calls return.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true );
      GC.SuppressFinalize(this );
      GC.KeepAlive(this );
    }
  }
}
