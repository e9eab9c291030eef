/*
 * Holds XCP stimulation limits and a Source baseline, copying deeply and transferring only the
 * values that changed against that baseline.
 */
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpStimulation
  {
    public XcpStimulation()
    {
    }

    public Boolean BitStimulationSupported { get; set; }
    public Byte EntrySizeGranularity { get; set; }
    public Byte MaxEntrySize { get; set; }
    public XcpStimulation Source { get; internal set; }

    internal static XcpStimulation Copy(XcpStimulation stimulation)
    {
      var stimCopy = new XcpStimulation();
      Copy(stimulation, stimCopy);
      return stimCopy;
    }

    internal static void Copy(XcpStimulation source,
                              XcpStimulation target)
    {
      target.BitStimulationSupported = source.BitStimulationSupported;
      target.EntrySizeGranularity = source.EntrySizeGranularity;
      target.MaxEntrySize = source.MaxEntrySize;
      // The baseline is copied recursively, so a chain of Source objects is duplicated in full.
      if (source.Source != null)
      {
        target.Source = Copy(source.Source);
      }
    }

    /// <summary>
    /// stim.Source must be set; each field is taken only when stim differs from its own baseline,
    /// so values the source left unchanged keep this object's current setting.
    /// </summary>
    internal void Transfer(XcpStimulation stim)
    {
      var tgt = stim.Source;
      if (tgt.BitStimulationSupported != stim.BitStimulationSupported)
      {
        BitStimulationSupported = stim.BitStimulationSupported;
      }
      if (tgt.EntrySizeGranularity != stim.EntrySizeGranularity)
      {
        EntrySizeGranularity = stim.EntrySizeGranularity;
      }
      if (tgt.MaxEntrySize != stim.MaxEntrySize)
      {
        MaxEntrySize = stim.MaxEntrySize;
      }
    }
  }
}
