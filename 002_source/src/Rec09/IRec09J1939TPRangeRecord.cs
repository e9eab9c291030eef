using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .J1939TPRANGE nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09J1939TPRangeRecord : IRec09ProtocolRecord
  {
    internal IRec09J1939TPRangeRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Gets the mask (mask/value range) or the last identifier of the range, last PG and SA.
    /// </summary>
    public int Mask { get { return this.MaskValue ? this.Record.Get<int>() : (this.Record.Get<int>("LastPG") << 8) | this.Record.Get<int>("LastSA"); } }
    /// <summary>
    /// Gets the value (mask/value range) or the first identifier of the range, first PG and SA.
    /// </summary>
    public int Value { get { return this.MaskValue ? this.Record.Get<int>() : (this.Record.Get<int>("FirstPG") << 8) | this.Record.Get<int>("FirstSA"); } }
    /// <summary>
    /// Read-only here. In this class only SetMaskValue writes it, and always with true.
    /// </summary>
    public bool MaskValue { get { return this.Record.Get<bool>(); } }
    public int Source { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public void SetDA(int first, int last)
    {
      // The DA pair is not part of the Mask and Value computed above.
      this.Record.Set(first, "FirstDA");
      this.Record.Set(last, "LastDA");
    }
    public void SetMaskValue(int mask, int value)
    {
      // MaskValue is set first, so Mask and Value report the mask pair from then on. SetPG and
      // SetSA do not reset it.
      this.Record.Set(true, "MaskValue");
      this.Record.Set(mask, "Mask");
      this.Record.Set(value, "Value");
    }
    public void SetPG(int first, int last)
    {
      this.Record.Set(first, "FirstPG");
      this.Record.Set(last, "LastPG");
    }
    public void SetSA(int first, int last)
    {
      this.Record.Set(first, "FirstSA");
      this.Record.Set(last, "LastSA");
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
      // Private cleanup runs only on explicit Dispose; the base disposes in finally either way.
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
