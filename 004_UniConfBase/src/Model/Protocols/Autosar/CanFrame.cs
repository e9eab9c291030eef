/*
 * A CAN message that creates its list of contained PDUs on first read and records the measure
 * device that owns it.
 */
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
  public class CanFrame : CanMessage, IArFrame
  {
    private IList<Pdu> containedPdus;

    public IList<Pdu> ContainedPdus
    {
      get
      {
        return containedPdus ?? (containedPdus = new List<Pdu>());
      }
    }

    public IMeasureDevice OwningDevice
    {
      get;
      set;
    }
  }
}
