using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using System;
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpDevice : ProtocolDevice, ITriggerable
  {
    internal XcpDevice()
    {
      Module = new Module();
    }

    internal XcpDevice(Module module) : this()
    {
      Module = module;
    }

    public UInt16 ConfigId
    {
      get;
      internal set;
    }
    public Byte ConnectionMode
    {
      get;
      set;
    }

    public XcpDeviceIdentification DeviceIdentification
    {
      get;
      set;
    }

    public Boolean LogCommunication
    {
      get;
      set;
    }
    public Boolean Resume
    {
      get;
      set;
    }
    public UInt32 Retries
    {
      get;
      set;
    }

    public IList<Segment> Segments
    {
      get;
      internal set;
    }

    public Boolean StoreConfiguration
    {
      get;
      set;
    }

    public override TransportLayer Transport
    {
      get
      {
        return base.Transport;
      }
      set
      {
        // BusType follows the transport type. Any other transport, including null, yields Unknown.
        base.Transport = value;
        if (value is XcpOnEthernet)
        {
          BusType = eMeasureBusType.Ethernet;
        }
        else if (value is XcpOnCan)
        {
          BusType = eMeasureBusType.Can;
        }
        else
        {
          BusType = eMeasureBusType.Unknown;
        }
      }
    }

    /// <summary>
    /// The time correlation level activated for a XCP device is based on XCP_TimeCorrLevel.
    /// </summary>
    public eXcpTimeCorrLevel TimeCorrLevel { get; set; }

    /// <summary>
    /// The time correlation device parameters identified for a given device connection
    /// at a specific point of time.
    /// </summary>
    public TimeCorrelationDevPara TimeCorrDevPara { get; set; }

    /// <summary>
    /// The expected synchronisation state can be set by PL or UniConfigurator.
    /// If it is set to Triggered (T0), the device should enter the synchronised-state after a trigger.
    /// If it is set to CLEAR_T0, the device should clear the synchronised-state and not trigger it after by PTP.
    /// </summary>
    public eXcpSyncState ExpectedSynch { get; set; }

    /// <summary>
    /// The Timestamp_ClusterId is depends on a prerequisites which should be false in any case at the first project status (YELLOW).
    /// If these requirements are valid, the parameter should be available by the role XCP Master SW.
    /// </summary>
    public uint ClusterId { get; set; }

    /// <summary>
    /// Bus type of XCP device
    /// </summary>
    public override eMeasureBusType BusType { get; protected set; }

    internal static XcpDevice Copy(XcpDevice device)
    {
      var deviceCopy = new XcpDevice();
      Copy(device, deviceCopy);
      // A CAN or Ethernet transport is replaced by its own copy, and the setter also recomputes
      // BusType.
      var can = device.Transport as XcpOnCan;
      if (can != null)
      {
        deviceCopy.Transport = XcpOnCan.Copy(can);
      }
      else
      {
        var eth = device.Transport as XcpOnEthernet;
        if (eth != null)
        {
          deviceCopy.Transport = XcpOnEthernet.Copy(eth);
        }
      }
      return deviceCopy;
    }

    internal static void Copy(XcpDevice source,
                              XcpDevice target)
    {
      ProtocolDevice.Copy(source, target);
      target.ConfigId = source.ConfigId;
      target.ConnectionMode = source.ConnectionMode;
      // The DAQ and the protocol are copied separately, then the copied DAQ is pointed at the
      // copied protocol so it never refers to the source's protocol.
      target.Daq = XcpDaq.Copy(source.Daq as XcpDaq);
      target.LogCommunication = source.LogCommunication;
      target.Protocol = XcpProtocolLayer.Copy(source.Protocol as XcpProtocolLayer);
      (target.Daq as XcpDaq).Protocol = (XcpProtocolLayer)target.Protocol;
      target.Resume = source.Resume;
      target.Retries = source.Retries;
      // Source is shared by reference here, unlike the transport and protocol layers, which
      // deep-copy theirs.
      target.Source = source.Source;
      target.StoreConfiguration = source.StoreConfiguration;
      target.BusType = source.BusType;
      target.DeviceBusIdx = source.DeviceBusIdx;
      target.TimeCorrDevPara = source.TimeCorrDevPara?.Copy();
      target.TimeCorrLevel = source.TimeCorrLevel;
      target.ExpectedSynch = source.ExpectedSynch;
      target.ClusterId = source.ClusterId;
      if (source.Segments != null)
      {
        // The list is new, but the Segment objects are shared.
        target.Segments = new List<Segment>(source.Segments);
      }
      if (source.DeviceIdentification != null)
      {
        target.DeviceIdentification = XcpDeviceIdentification.Copy(source.DeviceIdentification);
      }
    }

    internal override ProtocolDevice Copy()
    {
      return Copy(this);
    }

    /// <summary>
    /// Unlike the layer Transfers, these values are taken unconditionally. DeviceIdentification is
    /// shared by reference. Segments are replaced only when the source has some.
    /// </summary>
    internal override void Transfer(ProtocolDevice source)
    {
      var src = source as XcpDevice;
      if (src == null)
      {
        throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
      }
      base.Transfer(source);
      ConfigId = src.ConfigId;
      ConnectionMode = src.ConnectionMode;
      DeviceIdentification = src.DeviceIdentification;
      LogCommunication = src.LogCommunication;
      Resume = src.Resume;
      StoreConfiguration = src.StoreConfiguration;
      Retries = src.Retries;
      if (src.Segments != null)
      {
        Segments = new List<Segment>();
        foreach (Segment seg in src.Segments)
        {
          Segments.Add(seg);
        }
      }
    }
  }
}
