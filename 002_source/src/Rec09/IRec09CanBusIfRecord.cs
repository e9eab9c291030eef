/*
 * Wraps a native CAN bus interface record. It holds an identifier, receive and wake-up flags, and
 * two ways to set the driver timing: raw bit timing register bytes, or a nominal bitrate with
 * sample point and jump width. Both setters write named fields in one call.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse CAN Bus Interface nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09CanBusIfRecord : IRec09InterfaceRecord
  {
    internal IRec09CanBusIfRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Identifier is a plain int field here, not the IRec09CanId wrapper the protocol records use.
    /// </summary>
    public int Identifier { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public bool ListenOnly { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool ReceiveEcho { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool ReceiveErrorFrames { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool TripleSampled { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool WakeupEnabled { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Writes the two register bytes under "Btr0" and "Btr1"; this method does not touch the fields
    /// written by SetDriverBitrate.
    /// </summary>
    public void SetDriverBitTimingRegisters(byte btr0, byte btr1)
    {
      this.Record.Set(btr0, "Btr0");
      this.Record.Set(btr1, "Btr1");
    }
    /// <summary>
    /// Stores three named fields in order, e.g. SetDriverBitrate(500000, 875, 1) writes 500000, 875
    /// and 1 as given.
    /// </summary>
    public void SetDriverBitrate(int bitrate, int samplePoint, int sjw)
    {
      this.Record.Set(bitrate, "BitrateNominal");
      this.Record.Set(samplePoint, "SamplePointNominal");
      this.Record.Set(sjw, "SjwNominal");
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
      // Only the disposing branch runs the private cleanup before the base.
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
