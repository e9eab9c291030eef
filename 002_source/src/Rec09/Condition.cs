/*
 * Wraps a native condition record. It exposes flags, number and source fields, a lower and an
 * upper limit as doubles, and lag and lead times as time intervals. Plain fields go through
 * Record.Get and Record.Set, and the two times go through the base time-interval helpers keyed by
 * property name.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .CONDITION nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09ConditionRecord : IRec09Record
  {
    internal IRec09ConditionRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    public bool AutoClear { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool InitialState { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool Negation { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool Negative { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// OccurrenceCount is a bool on this record, unlike the int field of the same name on the DTC
    /// record.
    /// </summary>
    public bool OccurrenceCount { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// LagTime and LeadTime map to separate native intervals because CallerMemberName gives each
    /// its own field name; every read returns a new wrapper.
    /// </summary>
    public IRec09TimeInterval LagTime { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public IRec09TimeInterval LeadTime { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
    public int Number { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int SourceNumber { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int SourceType { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// The two limits are stored as given, and no check here keeps LowerLimit at or below
    /// UpperLimit.
    /// </summary>
    public double LowerLimit { get { return this.Record.Get<double>(); } set { this.Record.Set(value); } }
    public double UpperLimit { get { return this.Record.Get<double>(); } set { this.Record.Set(value); } }
    public bool InnerSphere { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    private void __CleanupPrivate()
    {
      base.Dispose();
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
      // Only the disposing branch goes through the private cleanup before reaching the base.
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
