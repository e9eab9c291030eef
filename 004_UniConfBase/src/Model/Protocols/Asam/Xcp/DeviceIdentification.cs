/*
 * Holds three identification numbers of an XCP device; the internal Copy allocates a new instance
 * and the private overload copies all three values into it, so the copy is independent of the
 * source.
 */
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpDeviceIdentification
  {
    public XcpDeviceIdentification()
    {
    }

    public UInt32 IdentificationNo1 { get; set; }
    public UInt32 IdentificationNo2 { get; set; }
    public UInt32 IdentificationNo3 { get; set; }

    internal static XcpDeviceIdentification Copy(XcpDeviceIdentification id)
    {
      var idCopy = new XcpDeviceIdentification();
      Copy(id, idCopy);
      return idCopy;
    }

    private static void Copy(XcpDeviceIdentification source,
                             XcpDeviceIdentification target)
    {
      target.IdentificationNo1 = source.IdentificationNo1;
      target.IdentificationNo2 = source.IdentificationNo2;
      target.IdentificationNo3 = source.IdentificationNo3;
    }
  }
}
