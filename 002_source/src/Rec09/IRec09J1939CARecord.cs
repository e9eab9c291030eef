/*
 * Wraps a native J1939 CA record: a one-byte address, CAN FD, coexistence and UniCan flags, a
 * name, a 64-bit SAE name and a source, each as one field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> the Iec09J1939CARecord class.
  /// </summary>
  public class IRec09J1939CARecord : IRec09ProtocolRecord
  {
    internal IRec09J1939CARecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Address is a byte field, so only 0 to 255 can be set without a truncating cast.
    /// </summary>
    public byte Address { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    public bool J1939CanFd { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool J1939Coexistence { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool UniCan { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// SaeName is stored as a full 64-bit unsigned value, read and written unchanged.
    /// </summary>
    public ulong SaeName { get { return this.Record.Get<ulong>(); } set { this.Record.Set(value); } }
    public int Source { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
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
      // The disposing path runs the empty cleanup and then hands true to the base.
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
