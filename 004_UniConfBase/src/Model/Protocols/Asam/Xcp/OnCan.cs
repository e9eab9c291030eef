/*
 * Describes an XCP-on-CAN transport with defaults for name and version, optional CAN settings and
 * two preset tables of DAQ list CAN settings keyed by number. Copy builds a fresh layer and fills
 * it from the source, deep-copying the preset entries and, recursively, the Source baseline.
 */
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using System;
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpOnCan : CanLayer
  {
    private const String DefaultLayerName = "XCP on CAN";

    private const UInt16 DefaultVersion = 0x0100;

    public XcpOnCan()
    {
      Version = new VelmerixVersion(DefaultVersion);
      Name = DefaultLayerName;
      daqListCanIdPreset = new Dictionary<uint, DaqListCanSettings>();
      eventCanIdPreset = new Dictionary<uint, DaqListCanSettings>();
    }

    /// <summary>
    /// Null means unset; Copy carries over only values that are set.
    /// </summary>
    public UInt32? BroadcastId { get; set; }
    public Boolean? MaxDlcRequired { get; set; }
    public Boolean? MeasurementSplitAllowed { get; set; }
    public UInt32? MaxBusLoad { get; set; }
    /// <summary>
    /// Readonly and created in the constructor, so Copy fills the target's tables in place instead
    /// of replacing them.
    /// </summary>
    private readonly Dictionary<UInt32, DaqListCanSettings> daqListCanIdPreset;
    public Dictionary<UInt32, DaqListCanSettings> DaqListCanIdPreset => daqListCanIdPreset;
    private readonly Dictionary<UInt32, DaqListCanSettings> eventCanIdPreset;
    public Dictionary<UInt32, DaqListCanSettings> EventCanIdPreset => eventCanIdPreset;

    internal static TransportLayer Copy(XcpOnCan can)
    {
      var canCopy = new XcpOnCan();
      Copy(can, canCopy);
      return canCopy;
    }

    internal override TransportLayer Copy()
    {
      return Copy(this);
    }

    private static void Copy(XcpOnCan source,
                             XcpOnCan target)
    {
      TransportLayer.Copy(source, target);
      if (source.BroadcastId != null)
      {
        target.BroadcastId = source.BroadcastId;
      }
      if (source.MaxDlcRequired != null)
      {
        target.MaxDlcRequired = source.MaxDlcRequired;
      }
      if (source.MeasurementSplitAllowed != null)
      {
        target.MeasurementSplitAllowed = source.MeasurementSplitAllowed;
      }
      if (source.MaxBusLoad != null)
      {
        target.MaxBusLoad = source.MaxBusLoad;
      }
      if (source.Source != null)
      {
        // The Source baseline is copied recursively, so the copy owns its own chain.
        target.Source = Copy(source.Source as XcpOnCan);
      }
      // Clearing first leaves exactly the source's keys, since Dictionary.Add throws on a key
      // already present; each value is copied through its own Copy.
      target.daqListCanIdPreset.Clear();
      foreach (var kvp in source.daqListCanIdPreset)
      {
        target.daqListCanIdPreset.Add(kvp.Key, (DaqListCanSettings)kvp.Value.Copy());
      }
      target.eventCanIdPreset.Clear();
      foreach (var kvp in source.eventCanIdPreset)
      {
        target.eventCanIdPreset.Add(kvp.Key, (DaqListCanSettings)kvp.Value.Copy());
      }
    }
  }
}
