/*
 * Wraps a native GPS interface record, adding a protocol choice and a poll rate to the port number
 * inherited from the interface record.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .GPSIF nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09GpsIfRecord : IRec09InterfaceRecord
  {
    internal IRec09GpsIfRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Protocol is read and written as the IRec09GpsProtocol enum type through the generic
    /// accessors.
    /// </summary>
    public IRec09GpsProtocol Protocol { get { return this.Record.Get<IRec09GpsProtocol>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// PollRate goes through GetTimeInterval under the name "PollRate" and returns a new wrapper on
    /// each read.
    /// </summary>
    public IRec09TimeInterval PollRate { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    private void __CleanupPrivate()
    {
    }
    /// <param name="A_0">
    /// <c>containing</c> <c>mscorlib</c>.<c>bool</c>
    ///   *Unknown*
    /// </param>
    /// <returns>
    /// <c>mscorlib</c>.<c>void</c>
    /// </returns>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
      // Disposing runs the cleanup inside try so the base always gets its call.
      if (A_0)
      {
        try
        {
          __CleanupPrivate();
        }
        finally
        {
          base.Dispose(true );
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }
}
