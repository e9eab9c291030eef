using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using de.velmerix.lib.UCFS.Rec09Lib;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> CAN Id wrapper classes.
  /// </summary>
  public class IRec09CanId : IDisposable
  {
    private IRec09CANID impl;
    /// <summary>
    /// <c>hide</c> Initializes a new instance of the IRec09CanId class.
    /// </summary>
    /// <param name="source">
    /// <c>containing</c> <c>UcfsClr</c>.
    ///   *Unknown*
    /// </param>
    internal IRec09CanId(IRec09CANID source)
    {
      if (source == null)
      {
        // The parameter name is taken by reflection from this constructor, so it names source. The
        // message is left empty.
        throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, string.Empty);
      }
      else
      {
        this.impl = source;
        // Keeps the new wrapper reachable until the constructor has finished.
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// Gets the native implementation.
    /// </summary>
    ///
    internal virtual IRec09CANID Impl
    {
      get
      {
        return this.impl;
      }
    }
    /// <summary>
    /// Gets or sets the CAN identifier.
    /// </summary>
    public uint Id
    {
      get
      {
        // After Dispose, impl is null, so reading or writing Id then throws
        // NullReferenceException.
        return this.impl.Id;
      }
      set
      {
        this.impl.Id = value;
      }
    }
    /// <summary>
    /// <c>cleanup</c> Finishes the instance.
    /// </summary>
    ///
    private unsafe void __CleanupPublic()
    {
      if (this.impl != null)
      {
        this.impl = null;
      }
    }
    /// <summary>
    /// <c>finalize</c> Finishes the instance.
    /// </summary>
    ///
    private unsafe void Finalize()
    {
      if (this.impl != null)
      {
        this.impl = null;
      }
    }
    /// <param name="A_0">
    /// <c>containing</c> <c>mscorlib</c>.<c>bool</c>
    ///   *Unknown*
    /// </param>
    /// <returns>
    /// <c>mscorlib</c>.<c>void</c>
    /// </returns>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
      if (A_0)
      {
        this.__CleanupPublic();
      }
      else
      {
        // Finalizer path: like explicit cleanup, it only drops the reference to impl.
        this.Finalize();
      }
    }
    public void Dispose()
    {
      this.Dispose(true );
      // Once impl has been dropped, there is nothing left for the finalizer to do.
      GC.SuppressFinalize(this );
      // Keeps this instance alive until SuppressFinalize has returned.
      GC.KeepAlive(this );
    }
  }
}
