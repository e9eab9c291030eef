using System;
using System.Collections.Generic;
using System.Xml;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    /// <summary>
    /// This class is serializer for <see cref="PowerOff"/>.
    /// </summary>
    public class XmlSerializePowerOff : AbstractXmlSerialize
    {
        /// <summary>Scheme of PowerOff node.</summary>
        private const string nodPowerOff = "PowerOff";

        /// <summary>Scheme of PowerOff flags attribute.</summary>
        private const string attFlags = "flags";

        /// <summary>Scheme of trigger attribute.</summary>
        private const string attTrigger = "trigger";

        private XmlSerializePowerOff()
        {
        }

        /// <summary>
        /// Write recorder power-off description to XML node.
        /// </summary>        
        public static bool WritePowerOff(XmlNode root, PowerOff poff)
        {
            if (poff == null || root?.OwnerDocument == null)
                return false;

            XmlNode nPoff = root.AppendChild(root.OwnerDocument.CreateElement(nodPowerOff));

            // Zero flags are omitted, and the reader defaults them to 0.
            if (poff.Flags != 0u)
                AddAttribute(nPoff, attFlags, poff.Flags);

            // Only the trigger id is stored. The reader cannot resolve it directly and records it
            // for later resolution.
            if (poff.Trigger != null)
                AddAttribute(nPoff, attTrigger, poff.Trigger.Id);

            return true;
        }

        /// <summary>
        /// Read recorder power-off description from an XML node.
        /// </summary>        
        public static PowerOff ReadPowerOff(XmlNode root, Dictionary<ITriggerable, uint> triggerableToTriggerId)
        {
            if (root == null)
                return null;

            PowerOff poff = null;

            // This literal must match nodPowerOff.
            XmlNode nPoff = root.SelectSingleNode("./PowerOff");
            if (nPoff != null)
            {
                poff = new PowerOff
                {
                    Flags = GetAttribute(nPoff, attFlags, 0u)
                };

                uint triggerId = GetAttribute(nPoff, attTrigger, 0u);
                // An id of 0 means no trigger. The key is a newly created object, so Add never
                // meets a duplicate here.
                if (triggerId != 0)
                    triggerableToTriggerId.Add(poff, triggerId);
            }
            return poff;
        }
    }
}
