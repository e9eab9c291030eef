/*
 * Plain holder of settable values with no logic of its own; implementing ITriggerable lets an
 * ITrigger be attached next to the IWakeOnCan settings.
 */
using System;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Interfaces
{ 
    public class WakeOnCan : IWakeOnCan, ITriggerable
    {
        public uint CanWakeMask { get; set; }
        public uint MinMeasureTime { get; set; }
        public uint Flags { get; set; }
        public bool NoMessageLost { get; set; }
        public uint EmergencyTimeout { get; set; }
        public string Comment { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public ITrigger Trigger { get; set; }
    }
}
