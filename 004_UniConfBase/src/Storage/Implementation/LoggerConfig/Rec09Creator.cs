/*
 * Builds Rec09 logger configuration records through the provider: CAN and Ethernet measure
 * interface records, a master record with timing and wake-on-CAN settings, and a description
 * attribute for each active CAN port. Both the CAN identifier and the master record UUID depend on
 * whether dataLogger is a UniCan3Logger. The nested static factory reads the creator's numbering
 * maps (signalNos, conditionNos, trigger, groupNos) and currentConfig. From these it builds a
 * lookup overview, and it serializes the first MQTT channel display group to JSON. Both results
 * show only the numbers already in those maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.UniConf.Base.Helpers;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.Display;
using DE.Velmerix.UniConf.Base.Model.Functions;
using log4net;
using Newtonsoft.Json;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
  public partial class Rec09Creator : IMeasureCreator
  {
    private delegate void SetTerm(int index, int operand, bool negation, int operation);

    /// <summary>
    /// Creates a measure interface.
    /// </summary>
    /// <param name="can">UniConf CAN interface.</param>
    /// <param name="port">Port number.</param>
    /// <param name="config">UniConf recording configuration.</param>
    /// <returns>
    /// The created measure interface.
    /// </returns>
    private IRec09InterfaceRecord CreateInterface(Interfaces.Can can, int port, RecordingConfiguration config)
    {
      // An inactive port yields null instead of a record, so callers must allow for null.
      if (!can.Active) {
        return null;
      }

      // FD mode selects the extended record type, which the cast further down depends on.
      var canIf = can.FdMode
                      ? provider.CreateCanBusIfExtRecord()
                      : provider.CreateCanBusIfRecord();

      canIf.PortNumber = port;

      // A nonzero crystal frequency ends in an ArgumentException, so a record is returned only for
      // timing given as bitrate, sample point and SJW.
      if (can.CrystalFrequency > 0) {
        canIf.SetDriverBitTimingRegisters(can.Btr0, can.Btr1);
        throw new ArgumentException("Bit-timing registers are not supported!");
      } else {
        canIf.SetDriverBitrate((int)can.BitRate, (int)can.SamplePoint, (int)can.Sjw);
      }

      if (can.FdMode) {
        var canIfExt = (IRec09CanBusIfExtRecord)canIf;
        canIfExt.SetDriverBitrateFd((int)can.BitRate2, (int)can.SamplePoint2);
        canIfExt.IsoCompatibleFd = can.IsoConfFd;
        canIfExt.TDelayCompensation = can.TdcActive;
        canIfExt.SecSamplePoint = (int)can.SecSamplePoint2;
        canIfExt.DistinguishFd = !can.IgnoreFdFlag;
      }

      canIf.ListenOnly = can.ListenOnly;
      canIf.TripleSampled = can.TripleSample;
      // The & binds tighter than ??, so a missing config or WakeOnCan gives 0 and wakeup stays
      // off. Otherwise bit port-1 of the mask is tested; for example, port 2 against mask 6 gives
      // 2 & 6 = 2, so wakeup is enabled.
      canIf.WakeupEnabled = (1 << (port-1) & config?.WakeOnCan?.CanWakeMask??0) != 0;
      canIf.ReceiveEcho = can.LocalEcho;
      canIf.ReceiveErrorFrames = can.RecvEFrames;
      var useUds = (dataLogger is UniCan3Logger);      
      // High-speed CAN gives 1 and any other type gives 2; a UniCan3Logger adds 2, giving 3 or 4.
      canIf.Identifier = can.CanType == CanTypeEnumeration.HighSpeed ? 1 : 2;
      if(useUds) {
        canIf.Identifier += 2;
      }

      // The port number serves as the reference for the comment attribute added to the shared
      // attributes list.
      CreateMetaCan(can, canIf.PortNumber);
      return canIf;
    }

    private IRec09InterfaceRecord CreateInterface(
      Interfaces.Ethernet eth,
      int port,
      RecordingConfiguration config)
    {
      if (!eth.Active) {
        return null;
      }

      var netIf = provider.CreateNetIfRecord();
      netIf.PortNumber = port;

      // MAC and MTU overrides are written only when set, and their flags are raised with them.
      if (eth.CustomMAC != null) {
        netIf.CustomMac = true;
        netIf.MacAddress = eth.CustomMAC.GetAddressBytes();
      }

      if (eth.CustomMTU.HasValue) {
        netIf.CustomMtu = true;
        netIf.Mtu = (ushort)eth.CustomMTU.Value;
      }

      // Mode stays 0 when IPv4 is off or the mode matches none of the cases. Static maps to 1,
      // AutoIP to 2 and Dhcp to 3.
      int ipv4Mode = 0;
      if (eth.UseIPv4) {
        switch (eth.IPv4.Mode) {
          case IPv4Settings.IPv4Modes.DhcpFB:
            LLog.Warn("Ethernet measure interface: DHCP with static address fallback currently not supported.");
            // DHCP with fallback is written as static: the static addresses are copied and the
            // mode becomes 1.
            goto case IPv4Settings.IPv4Modes.Static;
          case IPv4Settings.IPv4Modes.Static:
            netIf.Ipv4Address = eth.IPv4.IpAddr.GetAddressBytes();
            netIf.Ipv4Mask = eth.IPv4.IpMask.GetAddressBytes();
            netIf.Ipv4Gw = eth.IPv4.DefGW.GetAddressBytes();
            ipv4Mode = 1;
            break;
          case IPv4Settings.IPv4Modes.AutoIP:
            ipv4Mode = 2;
            break;
          case IPv4Settings.IPv4Modes.Dhcp:
            ipv4Mode = 3; 
            break;
        }
      }

      netIf.Ipv4Mode = ipv4Mode;

      return netIf;
    }

    private void CreateMetaCan(Interfaces.Can can, int refNo)
    {
      // Stores the CAN comment as a description string attribute, referenced by interface type and
      // port.
      attributes.Add(CreateString(MetaDescription, IRec09ReferenceType.InterfaceCan, refNo, can.Comment));
    }

    private IRec09MasterRecord CreateMasterRecord(RecordingConfiguration config)
    {
      var mst = provider.CreateMasterRecord();
      mst.DeviceType = IRec09DeviceType.UniCan;
      IRec09TimeInterval timeInterval = provider.CreateTimeInterval();
      timeInterval.Interval = (Int64)config.FollowUpTime;
      mst.HoldTime = timeInterval;
      timeInterval = provider.CreateTimeInterval();
      timeInterval.Interval = (Int64)config.StartDelay;
      mst.StartDelay = timeInterval;
      timeInterval = provider.CreateTimeInterval();
      // IgtMinTime and the wake-on-CAN times are multiplied by 1000. When WakeOnCan is null, their
      // intervals become 0 and NoMessageLost becomes false.
      timeInterval.Interval = 1000 * config.IgtMinTime;
      mst.RunTimeK15 = timeInterval;
      timeInterval = provider.CreateTimeInterval();
      timeInterval.Interval = (uint)(1000 * (config.WakeOnCan?.MinMeasureTime??0));
      mst.RunTimeWoC = timeInterval;
      // A direct enum cast, so the two enum types must share their numeric values.
      mst.StartDelayBhvr = (IRec09StartDelayBhvr)config.StartDelayBehavior;
      mst.K30StartMeasurement = config.PowerEnable;
      mst.NoMessageLost = config.WakeOnCan?.NoMessageLost ?? false;      
      timeInterval = provider.CreateTimeInterval();
      timeInterval.Interval = (uint)(1000 * (config.WakeOnCan?.EmergencyTimeout??0));
      mst.EmergencyStartTimeout = timeInterval;

      // create timestamp
      var ts = provider.CreateTimeStamp();
      // The shared timeStamp field is reset to the current time and then pre-incremented. The
      // master record gets the incremented value, and the field keeps it.
      timeStamp = CurrentTime();

      ts.Time = ++timeStamp;
      mst.TimeStamp = ts;

      // create uuid (based on data logger type)
      mst.Uuid = dataLogger is UniCan3Logger ? config.Guid3 : config.Guid;

      return mst;
    }

    /// <summary>
    /// Nested so that it can read the creator's private numbering maps and configuration.
    /// </summary>
    private static class Rec09OverviewFactory
    {
      #region   Struct for MQTT messages
      /// <summary>
      /// Newtonsoft serializes these properties under their names exactly as written, so renaming
      /// any of them changes the JSON that is produced.
      /// </summary>
      public class MCC_ChannelDescription
      {
        public int id { get; set; } = 0;
        public string n { get; set; } = string.Empty;
        public string t { get; set; } = string.Empty;
        public uint s { get; set; } = 0;
        public double f { get; set; } = 1.0;
        public double o { get; set; } = 0;
        public string u { get; set; } = string.Empty;
        public uint a { get; set; } = 0;
      };

      public class MCC_ChannelConfig
      {
        public string tp { get; set; } = string.Empty;
        public uint pr { get; set; } = 10;
        public List<MCC_ChannelDescription> cl { get; set; } 

        public MCC_ChannelConfig() { 
          cl = new List<MCC_ChannelDescription>();
        }
      }

      public class MqttChannelConfig
      {
        public string chncfgversion { get; set; } = "1.0.0";
        public string ts { get; set; } = string.Empty;
        public string uuid { get; set; } = "00000000-0000-0000-0000-000000000000";
        public MCC_ChannelConfig ccfg { get; set; }
        public MqttChannelConfig() { 
          ccfg = new MCC_ChannelConfig();
        }
      }
      #endregion

      /// <summary>
      /// Creates an overview of the signal, condition, trigger and group numbers of a Rec09Creator.
      /// </summary>
      /// <param name="cfg">Rec09Creator</param>
      /// <returns>The overview.</returns>
      public static Rec09Overview GetRec09Overview(Rec09Creator cfg)
      {
        // Every entry comes from the creator's numbering maps, so anything that was not numbered
        // is absent.
        var overview = new Rec09Overview();

        foreach (var sigRel in cfg.signalNos) {
          var signal = cfg.currentConfig.Signals[sigRel.Key];
          // Channel is tested before EvChannel, and each numbered signal lands in exactly one of
          // the three maps.
          if (signal is Channel channel) {
            overview.Channels.Add(channel, sigRel.Value);
          } else if (signal is EvChannel evChannel) {
            overview.EvChannels.Add(evChannel, sigRel.Value);
          } else {
            overview.Signals.Add(signal, sigRel.Value);
          }
        }

        foreach (var cndRel in cfg.conditionNos) {
          // Conditions are matched by Id; a number without a matching condition is skipped.
          var condition = cfg.currentConfig.Conditions.FirstOrDefault(c => c.Id == cndRel.Key);
          if (condition != null) {
            overview.Conditions.Add(condition, cndRel.Value);
          }
        }

        foreach (var trgRel in cfg.trigger) {
          overview.Triggers.Add(trgRel.Key, trgRel.Value.Number);
        }

        foreach (var group in cfg.currentConfig.Groups) {
          // Only configured groups that received a number are added.
          if (cfg.groupNos.TryGetValue(group.Identifier, out var groupNo)) {
            overview.Groups.Add(group, groupNo);
          }
        }

        return overview;
      }

  /// <summary>
      /// Cteates formated measurement configuration as Json string based on Rec09Creator
      /// </summary>
      /// <param name="r09crt">Rec09Creator</param>
      /// <returns>Json string for MQTT communication.</returns>
      public static string CreateMqttJson(Rec09Creator r09crt, RecordingConfiguration cfg) {
        // Returns an empty string when no MQTT display group exists or when building the
        // description throws.
        var outValue = string.Empty;
        MqttChannelConfig mqttCfg = new MqttChannelConfig();

        // Exract all signal infromation from the channel display group
        foreach (var grps in cfg.DisplayGroups){
          // Both the success and error paths break out of the loop, so only the first
          // MqttChannelDisplayGroup is used.
          if (grps is MqttChannelDisplayGroup cdg) {
            try {
              //Create header infromation
              mqttCfg.ts = DateTime.UtcNow.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
              // "D" formats the GUID as 32 hex digits in hyphenated groups.
              mqttCfg.uuid = cfg.Guid3.ToString("D");

              // Create header for the MQTT message 
              mqttCfg.ccfg.tp = cdg.Topic;
              mqttCfg.ccfg.pr = cdg.SendPeriod;
        
              // Create descript for the signals included in the channel display list
              foreach (Channel ch in cdg.Channels) {
             
                MCC_ChannelDescription chD = new MCC_ChannelDescription();
                // The JSON id is the channel's Rec09 signal number. Any exception in this loop is
                // caught below and turns the result into an empty string.
                chD.id = r09crt.signalNos[ch.Identifier];
                chD.n = ch.Name;

                // These defaults remain when the channel has no FactorOffset function or
                // CarrierSignal.
                chD.t = "uint32";
                chD.s = 32;
                chD.f = 1.0;
                chD.o = 0;
                chD.u = "";

                var func = ch.Function as FactorOffset;
                if(func != null) {
                  chD.f = func.Factor;
                  chD.o = func.Offset;
                }
                var sign = ch.Signal as Model.Protocols.CarrierSignal;
                if (sign != null) {
                  chD.u = sign.Unit;
                  // Integer types widen at 32 bits; for example, Signed with DataSize 64 gives
                  // "sint64", while 32 gives "sint32". Unlisted base types keep "uint32", but the
                  // size is still taken from DataSize.
                  switch (sign.SignalType.BaseType) {
                    case SignalBaseType.Signed:
                      chD.t = sign.SignalType.DataSize > 32 ? "sint64" : "sint32";
                      break;
                    case SignalBaseType.Unsigned:
                      chD.t = sign.SignalType.DataSize > 32 ? "uint64" : "uint32";
                      break;
                    case SignalBaseType.Double:
                      chD.t = "dbl64";
                      break;
                    case SignalBaseType.Float:
                      chD.t = "flt32";
                      break;
                  }
                  chD.s = sign.SignalType.DataSize;
                }
                chD.a = ch.ErrorCycles;
                mqttCfg.ccfg.cl.Add(chD);
              }
              outValue = JsonConvert.SerializeObject(mqttCfg);
              break;
            } catch {
              LLog.Error("Error creating the MQTT channel description.");
              outValue = String.Empty;
              break;
            }
          }
        }
        return outValue;
      }
    }
  }
}
