/*
 * Wraps a native send-group record. It exposes cycle delay and rate as raw long values,
 * interruptibility and init flags, group type, number, trigger and name. Each property reads or
 * writes one field with no conversion.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .SENDGROUP nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09CanSendGroupRecord : IRec09Record
  {
    internal IRec09CanSendGroupRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// CycleDelay and Rate are plain long fields, not IRec09TimeInterval wrappers like the rate on
    /// the channel record, so no unit is applied here.
    /// </summary>
    public long CycleDelay { get { return this.Record.Get<long>(); } set { this.Record.Set(value); } }
    public long Rate { get { return this.Record.Get<long>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// These three flags are independent fields; setting one does not change another.
    /// </summary>
    public bool FinishInterruptible { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool InitInterruptible { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool InitRequired { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public int GroupType { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Number { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Trigger { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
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
      // Disposing runs the private cleanup first, with the base dispose in finally.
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
