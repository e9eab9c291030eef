/*
 * Extends the CAN bus interface record with flexible data-rate settings: three flags, a secondary
 * sample point, and a method that writes the data-phase bitrate. The nominal settings and the
 * other interface fields come from IRec09CanBusIfRecord.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .CANBUSEVENTIF nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09CanBusIfExtRecord : IRec09CanBusIfRecord
  {
    internal IRec09CanBusIfExtRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Each flag maps to its own field of the native record; none of them is checked against the
    /// others here.
    /// </summary>
    public bool DistinguishFd { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool IsoCompatibleFd { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool TDelayCompensation { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public int SecSamplePoint { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Writes the data-phase pair by explicit name, the counterpart of the "BitrateNominal" and
    /// "SamplePointNominal" fields written by the base SetDriverBitrate.
    /// </summary>
    public void SetDriverBitrateFd(int bitrate, int samplePoint)
    {
      // E.g. SetDriverBitrateFd(2000000, 80) stores 2000000 under "BitrateData" and 80 under
      // "SamplePointData", with no range check here.
      this.Record.Set(bitrate, "BitrateData");
      this.Record.Set(samplePoint, "SamplePointData");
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
      // True runs the private cleanup and then the base with true; false only calls the base.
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
