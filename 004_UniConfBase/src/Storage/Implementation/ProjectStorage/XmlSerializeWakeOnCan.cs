/*
 * Writes and reads wake-on-CAN settings as one WakeOnCAN child element. Optional values are only
 * written when they matter and read back with zero or false defaults, so the round trip gives the
 * same values; the start trigger is stored by its id and not resolved here. ReadWakeOnCan records
 * the new object together with that id in the caller's dictionary for the caller to resolve.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    public class XmlSerializeWakeOnCan : AbstractXmlSerialize
    {
        private const string nodWakeOnCan = "WakeOnCAN";
        private const string attFlags = "flags";
        private const string attIntf = "intf";
        private const string attMDur = "mindur";
        private const string attNml = "nml";
        private const string attEmerTimeout = "emertime";
        private const string attSTrg = "starttrig";

        private XmlSerializeWakeOnCan()
        {
        }

        public static bool WriteWakeOnCan(XmlNode root, WakeOnCan woc)
        {
            if ((woc == null) || (root?.OwnerDocument == null))
                return false;

            XmlNode node = root.AppendChild(root.OwnerDocument.CreateElement(nodWakeOnCan));
            AddAttribute(node, attIntf, woc.CanWakeMask);
            AddAttribute(node, attMDur, woc.MinMeasureTime);
            // Flags of 0 are omitted; reading defaults them to 0 again.
            if (woc.Flags != 0)
            {
                AddAttribute(node, attFlags, woc.Flags);
            }
            AddAttribute(node, attNml, woc.NoMessageLost);
            // The emergency timeout only counts with NoMessageLost set; with NoMessageLost false
            // and EmergencyTimeout 500 no emertime is written and 0 is read back.
            if (woc.NoMessageLost)
            {
                AddAttribute(node, attEmerTimeout, woc.EmergencyTimeout);
            }

            if (woc.Trigger != null)
            {
                AddAttribute(node, attSTrg, woc.Trigger.Id);
            }
            return true;
        }

        public static WakeOnCan ReadWakeOnCan(XmlNode root, Dictionary<ITriggerable, uint> triggerableToTriggerId)
        {
            if (root == null)
                return null;

            WakeOnCan retVal= null;
            XmlNode node = root.SelectSingleNode("./" + nodWakeOnCan);
            if (node != null)
            {
                retVal= new WakeOnCan()
                {
                    CanWakeMask = GetAttribute(node, attIntf, (UInt32)0),
                    MinMeasureTime = GetAttribute(node, attMDur, (UInt32)0),
                    Flags = GetAttribute(node, attFlags, (UInt32)0),
                    NoMessageLost = GetAttribute(node, attNml, false),
                    EmergencyTimeout = GetAttribute(node, attEmerTimeout, (UInt32)0),
                };
                // An id of 0, also the result when starttrig is missing, means no trigger; any
                // other id requires a non-null dictionary.
                UInt32 id = GetAttribute(node, attSTrg, (UInt32)0);
                if(id != 0)
                {
                    triggerableToTriggerId.Add(retVal, id);
                }
            }
            return retVal;
        }
    }
}
