/*
 * Wraps a native CCP element record. The address and its extension are exposed read-only and are
 * written as a pair through SetAddress. The remaining properties read and write single fields, and
 * CcpType goes through the base signal-type helper.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse a .CCPELEMENT node
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09CcpElementRecord : IRec09ProtocolRecord
  {
    internal IRec09CcpElementRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Neither getter has a setter, so SetAddress is the only way this class writes these two
    /// fields.
    /// </summary>
    public uint Address { get { return this.Record.Get<uint>(); } }
    public byte AddressExtension { get { return this.Record.Get<byte>(); } }
    /// <summary>
    /// GetSignalType wraps the native signal type stored under the field name "CcpType"; a null
    /// value on set throws at value.Impl.
    /// </summary>
    public IRec09SignalType CcpType { get { return this.GetSignalType<IRec09SignalType>(); } set { this.SetSignalType(value); } }
    public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
    public int SignalAssignment { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Size { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public bool UsePrevious { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public void SetAddress(uint address, byte extension)
    {
      // Both fields are written by explicit name in one call, e.g. SetAddress(0x1000, 2) stores
      // 0x1000 under "Address" and 2 under "AddressExtension".
      this.Record.Set(address, "Address");
      this.Record.Set(extension, "AddressExtension");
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
      // True runs the empty private cleanup and then the base with true; false only forwards to
      // the base.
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
