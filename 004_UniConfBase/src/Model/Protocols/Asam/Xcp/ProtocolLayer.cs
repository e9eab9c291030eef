/*
 * Configures an XCP protocol layer with default version, 8-byte CTO and DTO sizes, address
 * granularity 1 and the first two timeouts, and supports deep copies and change-only transfer
 * against a Source baseline.
 */
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpProtocolLayer : ProtocolLayer
  {
    private const UInt16 XcpVersion = 0x0100;
    private const UInt32 DefaultMaxCto = 8;
    private const UInt32 DefaultMaxDto = 8;
    private const Byte DefaultGranularity = 0x01;
    private const UInt32 DefaultTimeout0 = 2000;
    private const UInt32 DefaultTimeout1 = 200;
    private const Byte MaxTimeouts = 7;

    /// <summary>
    /// MaxTimeouts is passed to the base constructor before timeouts 0 and 1 are set.
    /// </summary>
    public XcpProtocolLayer() : base(MaxTimeouts)
    {
      Version = new VelmerixVersion(XcpVersion);
      MaxSizeCto = DefaultMaxCto;
      MaxSizeDto = DefaultMaxDto;
      AddressGranularity = DefaultGranularity;
      SetTimeout(0, DefaultTimeout0);
      SetTimeout(1, DefaultTimeout1);
    }

    public Byte AddressGranularity { get; set; }
    public XcpCommunication Communication { get; set; }

    internal static XcpProtocolLayer Copy(XcpProtocolLayer protocol)
    {
      var protocolCopy = new XcpProtocolLayer();
      Copy(protocol, protocolCopy);
      return protocolCopy;
    }

    internal override ProtocolLayer Copy()
    {
      return Copy(this);
    }

    internal override void Transfer(ProtocolLayer protocol)
    {
      var prot = protocol as XcpProtocolLayer;
      if (prot == null)
      {
        throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
      }
      // Base values first; granularity is taken only when it differs from the baseline
      // prot.Source, which must be an XcpProtocolLayer.
      base.Transfer(protocol);
      var tgt = prot.Source as XcpProtocolLayer;
      if (tgt.AddressGranularity != prot.AddressGranularity)
      {
        AddressGranularity = prot.AddressGranularity;
      }
      // Communication settings are transferred only when both layers already have one; a missing
      // object on this layer is not created.
      if (prot.Communication != null && Communication != null)
      {
        Communication.Transfer(prot.Communication);
      }
    }

    private static void Copy(XcpProtocolLayer source,
                             XcpProtocolLayer target)
    {
      // Communication and the Source baseline are deep-copied, the baseline recursively; a null
      // Communication stays unset.
      ProtocolLayer.Copy(source, target);
      target.AddressGranularity = source.AddressGranularity;
      if (source.Communication != null)
      {
        target.Communication = XcpCommunication.Copy(source.Communication);
      }
      if (source.Source != null)
      {
        target.Source = Copy(source.Source as XcpProtocolLayer);
      }
    }
  }
}
