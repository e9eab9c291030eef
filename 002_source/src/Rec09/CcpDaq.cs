/*
 * Wraps a native CCP DAQ record so callers read and write its fields as typed properties. Each
 * plain property calls Get or Set on the inherited Record with no field name, and the wrapper
 * itself holds no state. The two CAN id properties go through the base GetCanId and SetCanId
 * helpers instead, which key the field by the property name.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse a .CCPDAQ node
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09CcpDaqRecord : IRec09ProtocolRecord
  {
    internal IRec09CcpDaqRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    public bool AsyncDaq { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool EcuDtoAsCanId { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool VariableCanId { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public int DaqAssignment { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int EventChannel { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int FirstPid { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Number { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Prescaler { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Size { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Dto and ProtocolMessage pass their own names to GetCanId through CallerMemberName, so each
    /// maps to its own field. Every read builds a new IRec09CanId over the native id from GetOrAdd,
    /// and setting null throws when SetCanId reads value.Impl.
    /// </summary>
    public IRec09CanId Dto { get { return this.GetCanId(); } set { this.SetCanId(value); } }
    public IRec09CanId ProtocolMessage { get { return this.GetCanId(); } set { this.SetCanId(value); } }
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
      // Only the true branch runs the private cleanup before the base; false skips straight to the
      // base dispose.
      if (A_0)
      {
        try
        {
          __CleanupPrivate();
        }
        finally
        {
          // Sits in finally so the base dispose still runs if the private cleanup throws.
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
