/*
 * Plain settings record for RTC updates: time source type, RTC and system drift limits, time
 * format and unit, a message identifier and interface, a start offset, an NTP name, naming fields
 * and a trigger. Every property is an auto-property with no validation, so any combination of
 * values can be stored.
 */
using System;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class RtcUpdate : IRtcUpdate, ITriggerable
    {
        public uint TimeSourceType { get; set; }
        public uint RtcMaxDrift { get; set; }
        public uint SystemMaxDrift { get; set; }
        public uint TimeFormat { get; set; }
        public uint TimeUnit { get; set; }
        public uint Flags { get; set; }
        public uint MsgIdentifier { get; set; }
        public LoggerInterface MsgInterface { get; set; }
        public bool IsMotorola { get; set; }
        public uint StartOffset { get; set; }
        public string NtpName { get; set; }
        public string Comment { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public ITrigger Trigger { get; set; }
    }
}
