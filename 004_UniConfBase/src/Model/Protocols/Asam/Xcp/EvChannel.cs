/*
 * Event channel that accepts only an XCP variable or an indexed measurement wrapping one, checked
 * in the signal constructor and the Signal setter; null clears the signal and any other type
 * throws NotSupportedException.
 */
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpEvChannel : ProtocolEvChannel, IXcpChannel
  {
    public XcpEvChannel(ISignal signal) : base(signal)
    {
      SetSignal(signal);
    }

    /// <summary>
    /// Sets no signal, so no check runs.
    /// </summary>
    internal XcpEvChannel() : base() { }

    public Raster Raster { get; set; }

    public override ISignal Signal
    {
      get
      {
        return base.Signal;
      }
      set
      {
        SetSignal(value);
      }
    }

    protected void SetSignal(ISignal signal)
    {
      XcpVariable variable;
      if (signal is IndexedMeasurement im)
      {
        variable = im.Signal as XcpVariable;
      }
      else
      {
        variable = signal as XcpVariable;
      }
      if (signal != null && variable == null)
      {
        throw new NotSupportedException();
      }
      base.Signal = signal;
    }
  }
}
