/*
 * Wraps a native send-message record. It holds the CAN id, destination, group and list numbers,
 * message type and a delay as single fields. Payload length and bytes are written together through
 * SetData.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .SENDMESSAGE nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09CanSendMessageRecord : IRec09Record
  {
    internal IRec09CanSendMessageRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// CanId here is a plain int field rather than an IRec09CanId wrapper.
    /// </summary>
    public int CanId { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Destination { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int GroupNumber { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int ListNumber { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int MessageType { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public uint Delay { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Writes the length under "Dlc" and the bytes under "Data" in that order; nothing here
    /// compares dlc with data.Length, so both are stored as given.
    /// </summary>
    public void SetData(int dlc, byte[] data)
    {
      this.Record.Set(dlc, "Dlc");
      this.Record.Set(data, "Data");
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
      // True runs the empty cleanup before the base dispose with true; false calls the base only.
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
