/*
 * Stores the real-time-clock update settings as one RtcUpdate element, choosing which attributes
 * to write from the special time format and, for the standard format 0, from the time source type.
 * Format 0 always carries the source type and both drift limits, plus an NTP server for source 1
 * or the message layout for source 3. Format 1 carries only the trigger, message id and interface,
 * and other formats carry only the format number. The reader mirrors this, resolving the interface
 * id through one caller-supplied map and passing the trigger id back through a second map. Any
 * configuration the reader cannot complete comes back as null.
 */
using System.Collections.Generic;
using System.Xml;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    /// <summary>
    /// This class is serializer for <see cref="RtcUpdate"/>.
    /// </summary>
    public class XmlSerializeRtcUpdate : AbstractXmlSerialize
    {
        /// <summary>Scheme of RTC update node.</summary>
        private const string nodRtcUpd = "RtcUpdate";

        /// <summary>Scheme of special time format attribute.</summary>
        private const string attSpecialFormat = "spcForm";

        /// <summary>Scheme of time source type attribute.</summary>
        private const string attTimeSrcType = "timSrcType";

        /// <summary>Scheme of RTC maximum drift attribute.</summary>
        private const string attRtcMaxDrift = "rtcDrift";

        /// <summary>Scheme of system time maximum drift attribute.</summary>
        private const string attSysMaxDrift = "sysDrift";

        /// <summary>Scheme of flags attribute.</summary>
        private const string attFlags = "flags";

        /// <summary>Scheme of time source trigger attribute.</summary>
        private const string attTrigger = "trigger";

        /// <summary>Scheme of NTP server name attribute.</summary>
        private const string attNtpSrv = "ntpSrv";

        /// <summary>Scheme of Time unit attribute.</summary>
        private const string attTUnit = "unit";

        /// <summary>Scheme of message identifier attribute.</summary>
        private const string attMsgId = "msgID";

        /// <summary>Scheme of XCP interface id attribute.</summary>
        private const string attIntf = "intf";

        /// <summary>Scheme of byte order attribute.</summary>
        private const string attMotorola = "bigEnd";

        /// <summary>Scheme of start position attribute.</summary>
        private const string attStartPos = "start";

        /// <summary>
        /// The private constructor keeps other code from creating instances; the class is used
        /// through its static methods.
        /// </summary>
        private XmlSerializeRtcUpdate()
        {
        }

        /// <summary>
        /// Write RTC update configuration to XML node.
        /// </summary>        
        public static void WriteRtcUpdate(XmlNode root, RtcUpdate rtcUpd)
        {
            // Nothing is written without a source value or a parent that belongs to a document.
            if (rtcUpd == null || root == null || root.OwnerDocument == null)
                return;

            XmlNode nRtcUpd = root.AppendChild(root.OwnerDocument.CreateElement(nodRtcUpd));
            // Format 0 is the standard layout; any non-zero format takes the else branch and skips
            // all of these attributes.
            if (rtcUpd.TimeFormat == 0u)
            {
                AddAttribute(nRtcUpd, attTimeSrcType, rtcUpd.TimeSourceType);
                AddAttribute(nRtcUpd, attRtcMaxDrift, rtcUpd.RtcMaxDrift);
                AddAttribute(nRtcUpd, attSysMaxDrift, rtcUpd.SystemMaxDrift);
                // Flags of 0 and a missing trigger are omitted. The reader defaults both to 0, and
                // a trigger id of 0 means no trigger.
                if (rtcUpd.Flags != 0)
                    AddAttribute(nRtcUpd, attFlags, rtcUpd.Flags);
                if (rtcUpd.Trigger != null)
                    AddAttribute(nRtcUpd, attTrigger, rtcUpd.Trigger.Id);

                // Source types 0 and 2 need nothing beyond the common attributes. Unlisted types
                // write nothing more here, and the reader discards them.
                switch (rtcUpd.TimeSourceType)
                {
                    case 0u:
                    case 2u:
                        break;
                    case 1u:
                        AddAttribute(nRtcUpd, attNtpSrv, rtcUpd.NtpName);
                        break;
                    // Source 3 describes a message layout; MsgInterface must be set here because
                    // its Id is written.
                    case 3u:
                        AddAttribute(nRtcUpd, attTUnit, rtcUpd.TimeUnit);
                        AddAttribute(nRtcUpd, attMsgId, rtcUpd.MsgIdentifier);
                        AddAttribute(nRtcUpd, attIntf, rtcUpd.MsgInterface.Id);
                        AddAttribute(nRtcUpd, attMotorola, rtcUpd.IsMotorola);
                        AddAttribute(nRtcUpd, attStartPos, rtcUpd.StartOffset);
                        break;
                }
            }
            else
            {
                AddAttribute(nRtcUpd, attSpecialFormat, rtcUpd.TimeFormat);
                // Only format 1 adds more attributes; any other non-zero format leaves just
                // spcForm, which the reader turns into a null result.
                if (rtcUpd.TimeFormat == 1u)
                {
                    if (rtcUpd.Trigger != null)
                        AddAttribute(nRtcUpd, attTrigger, rtcUpd.Trigger.Id);
                    AddAttribute(nRtcUpd, attMsgId, rtcUpd.MsgIdentifier);
                    AddAttribute(nRtcUpd, attIntf, rtcUpd.MsgInterface.Id);
                }
            }
        }

        /// <summary>
        /// Read RTC update configuration from an XML node.
        /// </summary>        
        public static RtcUpdate ReadRtcUpdate(XmlNode root, Dictionary<uint, LoggerInterface> interfaces, Dictionary<ITriggerable, uint> triggerableToTriggerId)
        {
            // Returns null for a null root, and also when root has no RtcUpdate child.
            if (root == null)
                return null;

            RtcUpdate rtcUpd = null;

            // cancel collects every reason to discard the result, so the trigger is registered
            // only for an object that is actually returned.
            uint triggerId = 0;
            bool cancel = false;

            XmlNode nRtcUpd = root.SelectSingleNode("./RtcUpdate");
            if (nRtcUpd != null)
            {
                rtcUpd = new RtcUpdate();
                rtcUpd.TimeFormat = GetAttribute(nRtcUpd, attSpecialFormat, 0u);

                uint interfaceId;

                if (rtcUpd.TimeFormat == 0u)
                {
                    rtcUpd.TimeSourceType = GetAttribute(nRtcUpd, attTimeSrcType, 0u);
                    rtcUpd.RtcMaxDrift = GetAttribute(nRtcUpd, attRtcMaxDrift, 0u);
                    rtcUpd.SystemMaxDrift = GetAttribute(nRtcUpd, attSysMaxDrift, 0u);
                    rtcUpd.Flags = GetAttribute(nRtcUpd, attFlags, 0u);
                    triggerId = GetAttribute(nRtcUpd, attTrigger, 0u);

                    switch (rtcUpd.TimeSourceType)
                    {
                        case 1u:
                            // An NTP source without an ntpSrv attribute falls back to the public
                            // pool.ntp.org host.
                            rtcUpd.NtpName = GetAttribute(nRtcUpd, attNtpSrv, "pool.ntp.org");
                            break;

                        case 3u:
                            rtcUpd.TimeUnit = GetAttribute(nRtcUpd, attTUnit, 0u);
                            rtcUpd.MsgIdentifier = GetAttribute(nRtcUpd, attMsgId, 0u);
                            interfaceId = GetAttribute(nRtcUpd, attIntf, 0u);
                            // An interface id of 0, or one missing from the interfaces map,
                            // cancels the whole configuration, so the map must already hold the
                            // loaded interfaces. For example, intf="5" with no key 5 in the map
                            // gives a null result.
                            if (interfaceId != 0 && interfaces.ContainsKey(interfaceId))
                                rtcUpd.MsgInterface = interfaces[interfaceId];
                            else
                                cancel = true;

                            rtcUpd.IsMotorola = GetAttribute(nRtcUpd, attMotorola, false);
                            rtcUpd.StartOffset = GetAttribute(nRtcUpd, attStartPos, 0u);
                            break;
                        case 0u: break;
                        case 2u: break;
                        // Any source type outside 0 to 3 cancels the configuration.
                        default:
                            cancel = true;
                            break;
                    }

                    if (cancel)
                        rtcUpd = null;
                    // The trigger id is recorded against the new object in the caller's map rather
                    // than resolved here; an id of 0 records nothing.
                    if (rtcUpd != null && triggerId != 0)
                        triggerableToTriggerId.Add(rtcUpd, triggerId);
                }
                else if (rtcUpd.TimeFormat == 1u)
                {
                    triggerId = GetAttribute(nRtcUpd, attTrigger, 0u);
                    // Format 1 is always message based, so the source type is set to 3 even though
                    // the file does not store it.
                    rtcUpd.TimeSourceType = 3u;
                    rtcUpd.MsgIdentifier = GetAttribute(nRtcUpd, attMsgId, 0u);
                    interfaceId = GetAttribute(nRtcUpd, attIntf, 0u);
                    if (interfaceId != 0 && interfaces.ContainsKey(interfaceId))
                        rtcUpd.MsgInterface = interfaces[interfaceId];
                    else
                        cancel = true;

                    if (cancel)
                        rtcUpd = null;
                    if (rtcUpd != null && triggerId != 0)
                        triggerableToTriggerId.Add(rtcUpd, triggerId);
                }
                else
                    rtcUpd = null;
            }
            return rtcUpd;
        }
    }
}
