/*
 * Wraps a native DTC record holding a condition number, an FMI mask, an occurrence count and an
 * SPN with its format, each as one int field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .DTC nodes within
  /// an UCFS 2.2 document.
  /// </summary>
  public class IRec09DtcRecord : IRec09Record
  {
    internal IRec09DtcRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Every property passes its value straight to or from the native record; the wrapper adds no
    /// validation or derived value.
    /// </summary>
    public int Condition { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int FmiMask { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int OccurrenceCount { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Spn { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int SpnFormat { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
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
      // The private cleanup runs only on the disposing path, always before the base.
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
