/*
 * Wraps a native group record. It holds flags, group type, name, number, pretrigger time and
 * trigger number as single fields. Size limits and the pretrigger size are each written as an
 * active flag plus a value through paired setters.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .GROUP nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09GroupRecord : IRec09Record
  {
    internal IRec09GroupRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    public bool CircularBuffer { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool Transfer { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// GroupType uses the eGroupType enum directly as the generic type argument.
    /// </summary>
    public eGroupType GroupType { get { return this.Record.Get<eGroupType>(); } set { this.Record.Set(value); } }
    public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
    public int Number { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int PretriggerTime { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int TriggerNumber { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Writes the flag under "MaxSizeActive" and then the size under "MaxSize", e.g.
    /// SetMaxSize(true, 4096) stores true and 4096.
    /// </summary>
    public void SetMaxSize(bool active, uint size)
    {
      this.Record.Set(active, "MaxSizeActive");
      this.Record.Set(size, "MaxSize");
    }
    /// <summary>
    /// Same pairing for the minimum: "MinSizeActive" first, then "MinSize", both unsigned as given.
    /// </summary>
    public void SetMinSize(bool active, uint size)
    {
      this.Record.Set(active, "MinSizeActive");
      this.Record.Set(size, "MinSize");
    }
    /// <summary>
    /// The pretrigger size is a signed int, unlike the uint min and max sizes, so a negative value
    /// is stored as given.
    /// </summary>
    public void SetPretriggerSize(bool active, int size)
    {
      this.Record.Set(active, "PretriggerSizeActive");
      this.Record.Set(size, "PretriggerSize");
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
      // True runs the private cleanup and then the base with true; false skips the cleanup.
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
