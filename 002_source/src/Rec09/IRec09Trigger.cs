/*
 * Wraps a native trigger record. It holds start and stop flags, number, name, initial state,
 * follow-up time, log suppression and three counts. On and off terms are stored as families of
 * named fields whose names are built from a prefix and an index. The public term methods build the
 * prefix and the private SetTerm and GetTerm write or read the three fields of one term.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .TRIGGER nodes within
  /// an UCFS 2.2 document.
  /// </summary>
  public class IRec09TriggerRecord : IRec09Record
  {
    internal IRec09TriggerRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    public bool MeasurementStart { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool MeasurementStop { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public int Number { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
    public bool InitialState { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// FollowUpTime goes through GetTimeInterval under its own name; each read is a new wrapper.
    /// </summary>
    public IRec09TimeInterval FollowUpTime { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public bool SuppressLogEvent { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// These counts are plain ints, and nothing here ties them to how many terms have been set.
    /// </summary>
    public int ChangeCount { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int OnTermCount { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int OffTermCount { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Builds the prefix from "On" and the index, e.g. index 3 gives "On3", so the fields written
    /// are "On3Operand", "On3Negation" and "On3Operation".
    /// </summary>
    public void SetOnTerm(int index, int operand, bool negation, int operation)
    {
      this.SetTerm("On" + index, operand, negation, operation);
    }
    /// <summary>
    /// Same as SetOnTerm with the prefix "Off", e.g. index 0 writes "Off0Operand", "Off0Negation"
    /// and "Off0Operation".
    /// </summary>
    public void SetOffTerm(int index, int operand, bool negation, int operation)
    {
      this.SetTerm("Off" + index, operand, negation, operation);
    }
    /// <summary>
    /// Reads back the three fields written by SetOnTerm for the same index; the index is not
    /// checked against OnTermCount.
    /// </summary>
    public void GetOnTerm(int index, out int operand, out bool negation, out int operation)
    {
      this.GetTerm("On" + index, out operand, out negation, out operation);
    }
    private void SetTerm(string term, int operand, bool negation, int operation)
    {
      // Writes the operand, then the negation flag, then the operation, each under the prefix plus
      // a fixed suffix.
      this.Record.Set(operand, term + "Operand");
      this.Record.Set(negation, term + "Negation");
      this.Record.Set(operation, term + "Operation");
    }
    private void GetTerm(string term, out int operand, out bool negation, out int operation)
    {
      // Reads the same three suffixed names that SetTerm writes, so a prefix matches between the
      // two only if built the same way.
      operand = this.Record.Get<int>(term + "Operand");
      negation = this.Record.Get<bool>(term + "Negation");
      operation = this.Record.Get<int>(term + "Operation");
    }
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
      // True runs the private cleanup and then the base with true; false only forwards to the
      // base.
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
