/*
 * Wraps a native CCP upload record. It derives directly from IRec09Record rather than the protocol
 * record base. Each property maps one typed field (address, length, byte-sized settings, flags and
 * a name) to Record.Get or Record.Set, with no field stored in the wrapper.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse a .CCPUPLOAD node
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09CcpUploadRecord : IRec09Record
  {
    internal IRec09CcpUploadRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Address and Length are unsigned 32-bit fields, so no negative value can reach the record
    /// through them.
    /// </summary>
    public uint Address { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
    public uint Length { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// These six fields are single bytes; a caller holding an int must cast, which truncates values
    /// above 255.
    /// </summary>
    public byte AddressExtension { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    public byte EcuAssignment { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    public byte Identifier { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    public byte Resources { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    public byte SeedKey { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    public byte Trigger { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Boolean options, each read and written straight through to its own field of the native
    /// record.
    /// </summary>
    public bool CalculateChecksum { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool Interruptible { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool SaveChecksum { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool SaveTimeStamp { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool UnlockResources { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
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
      // The private cleanup is empty, so the disposing branch differs from the other only in
      // passing true to the base.
      if (A_0)
      {
        try
        {
          __CleanupPrivate();
        }
        finally
        {
          // Runs in finally, so the base gets its disposing call even if the cleanup throws.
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
