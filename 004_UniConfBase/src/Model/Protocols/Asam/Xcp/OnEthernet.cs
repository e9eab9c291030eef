/*
 * Describes an XCP-on-Ethernet transport by host, port, TCP flag and packet alignment, with a deep
 * Copy and a Transfer that applies only values changed against the source's Source baseline.
 */
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpOnEthernet : TransportLayer
  {
    public XcpOnEthernet()
    {
      Version = new VelmerixVersion();
    }

    public String Host { get; set; }
    public UInt32 Port { get; set; }
    public Boolean Tcp { get; internal set; }
    public UInt32 PacketAlignment { get; set; }

    internal static TransportLayer Copy(XcpOnEthernet transport)
    {
      var transportCopy = new XcpOnEthernet();
      Copy(transport, transportCopy);
      return transportCopy;
    }

    internal static void Copy(XcpOnEthernet source,
                              XcpOnEthernet target)
    {
      TransportLayer.Copy(source, target);
      // A null host stays null; otherwise a separate string instance is stored.
      target.Host = source.Host == null ? null : String.Copy(source.Host);
      target.Port = source.Port;
      target.PacketAlignment = source.PacketAlignment;
      target.Tcp = source.Tcp;
      if (source.Source != null)
      {
        target.Source = Copy(source.Source as XcpOnEthernet);
      }
    }

    internal override TransportLayer Copy()
    {
      return Copy(this);
    }

    internal override void Transfer(TransportLayer transport)
    {
      var src = transport as XcpOnEthernet;
      if (src == null)
      {
        throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
      }
      // src.Source must be an XcpOnEthernet, the baseline the changes are measured against.
      var tgt = src.Source as XcpOnEthernet;
      // An empty source host is never taken; a non-empty one is taken when the baseline host is
      // empty or different.
      if (!String.IsNullOrEmpty(src.Host))
      {
        if (String.IsNullOrEmpty(tgt.Host) || src.Host != tgt.Host)
        {
          Host = src.Host;
        }
      }
      // Port and TCP flag likewise change only when they differ from the baseline.
      if (src.Port != tgt.Port)
      {
        Port = src.Port;
      }
      if (src.Tcp != tgt.Tcp)
      {
        Tcp = src.Tcp;
      }
    }
  }
}
