/*
 * Holds XCP timestamp settings with a Source baseline, a recursive deep Copy and a Transfer that
 * takes only values changed against that baseline.
 */
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpTimestamp
  {
    public XcpTimestamp()
    {
    }

    public Boolean Fixed { get; set; }
    public TimestampResolution Resolution { get; set; }
    /// <summary>
    /// Bytes the timestamp takes; XcpDaqList.GetOdtSize subtracts it from the first ODT when the
    /// timestamp is fixed or the list enables it.
    /// </summary>
    public Byte Size { get; set; }
    public XcpTimestamp Source { get; internal set; }
    public UInt32 Ticks { get; set; }

    internal static XcpTimestamp Copy(XcpTimestamp timestamp)
    {
      var timestampCopy = new XcpTimestamp();
      Copy(timestamp, timestampCopy);
      return timestampCopy;
    }

    internal static void Copy(XcpTimestamp source,
                              XcpTimestamp target)
    {
      target.Fixed = source.Fixed;
      target.Resolution = source.Resolution;
      target.Size = source.Size;
      target.Ticks = source.Ticks;
      if (source.Source != null)
      {
        target.Source = Copy(source.Source);
      }
    }

    internal void Transfer(XcpTimestamp timestamp)
    {
      // timestamp.Source must be set; fields equal to that baseline keep this object's values.
      var tgt = timestamp.Source;
      if (tgt.Fixed != timestamp.Fixed)
      {
        Fixed = timestamp.Fixed;
      }
      if (tgt.Resolution != timestamp.Resolution)
      {
        Resolution = timestamp.Resolution;
      }
      if (tgt.Size != timestamp.Size)
      {
        Size = timestamp.Size;
      }
      if (tgt.Ticks != timestamp.Ticks)
      {
        Ticks = timestamp.Ticks;
      }
    }
  }
}
