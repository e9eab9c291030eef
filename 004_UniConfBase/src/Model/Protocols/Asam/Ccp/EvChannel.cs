/*
 * Accepts a signal only when it is a CCP variable or an indexed measurement wrapping one; the
 * signal constructor and the Signal setter share this check.
 */
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{
  public class CcpChannel : ProtocolChannel
  {
    public CcpChannel(ISignal signal) : base(signal)
    {
      SetSignal(signal);
    }

    public CcpChannel() : base() { }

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
      CcpVariable variable;
      if (signal is IndexedMeasurement im)
      {
        variable = im.Signal as CcpVariable;
      }
      else
      {
        variable = signal as CcpVariable;
      }
      // Null passes and clears the signal; any other type throws.
      if (signal != null && variable == null)
      {
        throw new NotSupportedException();
      }
      base.Signal = signal;
    }
  }
}
