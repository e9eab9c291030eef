/*
 * Extends a raster with XCP DAQ-list settings and packed-mode parameters, limits its Unit to at
 * most 12, and supports deep copies and change-only transfer against a Source baseline. XcpDaqList
 * reads Consistency to decide whether elements may be split across ODTs and PMSampleCount as the
 * packed-mode length multiplier.
 */
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpRaster : Raster
  {
    private const UInt32 MaxUnit = 12;

    public XcpRaster()
    {
    }

    public Consistency Consistency { get; set; }
    public XcpDaqListType ListType { get; set; }
    public Byte MaxDaqList { get; set; }
    public Byte Priority { get; set; }

    public override UInt32 Unit
    {
      get
      {
        return base.Unit;
      }
      set
      {
        // Values above 12 throw through ExceptionRaiser.Argument and leave the unit unchanged.
        if (value > MaxUnit)
        {
          throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
        }
        base.Unit = value;
      }
    }

    // Packed Mode
    public Boolean PackedModeSupported { get; set; }
    public Boolean PMisElementGrouped { get; set; }
    public Boolean PMisTimestampOfFirstSample { get; set; }
    public Boolean PMisPackedModeMandatory { get; set; }
    /// <summary>
    /// Samples packed per element; XcpDaqList multiplies each element's length by it when packed
    /// mode is active.
    /// </summary>
    public UInt32 PMSampleCount { get; set; }
    public UInt32[] PMalternativeSampleCounts { get; set; }

    internal static XcpRaster Copy(XcpRaster raster)
    {
      var rasterCopy = new XcpRaster();
      Copy(raster, rasterCopy);
      return rasterCopy;
    }

    internal static void Copy(XcpRaster source,
                              XcpRaster target)
    {
      Raster.Copy(source, target);
      target.Consistency = source.Consistency;
      target.ListType = source.ListType;
      target.MaxDaqList = source.MaxDaqList;
      target.Priority = source.Priority;
      target.PackedModeSupported = source.PackedModeSupported;
      target.PMisElementGrouped = source.PMisElementGrouped;
      target.PMisTimestampOfFirstSample = source.PMisTimestampOfFirstSample;
      target.PMisPackedModeMandatory = source.PMisPackedModeMandatory;
      target.PMSampleCount = source.PMSampleCount;
      // A new array is allocated so the copy can change its alternatives without touching the
      // source; a null array stays null.
      if (source.PMalternativeSampleCounts != null)
      {
        var len = source.PMalternativeSampleCounts.Length;
        target.PMalternativeSampleCounts = new UInt32[len];
        Array.Copy(source.PMalternativeSampleCounts, target.PMalternativeSampleCounts, len);
      }
      // The baseline is copied recursively.
      if (source.Source != null)
      {
        target.Source = Copy(source.Source as XcpRaster);
      }
    }

    internal override void Transfer(Raster raster)
    {
      var source = raster as XcpRaster;
      if (source == null)
      {
        throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
      }
      // Base raster fields are transferred first.
      base.Transfer(raster);
      // source.Source must be an XcpRaster; each field is set only when it differs from that
      // baseline, and Unit goes through its setter, so the limit of 12 still applies.
      var tgt = source.Source as XcpRaster;
      if (tgt.Consistency != source.Consistency)
      {
        Consistency = source.Consistency;
      }
      if (tgt.ListType != source.ListType)
      {
        ListType = source.ListType;
      }
      if (tgt.MaxDaqList != source.MaxDaqList)
      {
        MaxDaqList = source.MaxDaqList;
      }
      if (tgt.Priority != source.Priority)
      {
        Priority = source.Priority;
      }
      if (tgt.Unit != source.Unit)
      {
        Unit = source.Unit;
      }
    }
  }
}
