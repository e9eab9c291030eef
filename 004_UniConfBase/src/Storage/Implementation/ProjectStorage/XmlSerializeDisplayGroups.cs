/*
 * Persists the display groups of a RecordingConfiguration as a DisplayGroups element with one
 * DspChnlGrp child per channel group. Channels are stored only by signal identifier, so reading
 * resolves them against config.Signals, which must already hold the signals. A group that has an
 * Mqtt child is rebuilt as an MqttChannelDisplayGroup with its topic and send period; any other
 * group is rebuilt as a plain ChannelDisplayGroup.
 */
using System.Xml;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Display;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    public class XmlSerializeDisplayGroups : AbstractXmlSerialize
    {
        /// <summary>Scheme of Display group node.</summary>
        private const string nodDspGrps = "DisplayGroups";

        /// <summary>Scheme of channel dispaly group node.</summary>
        private const string nodDspChnlGroup = "DspChnlGrp";

        /// <summary>Scheme of channel id node.</summary>
        private const string nodChnl = "Channel";

        /// <summary>Scheme of group name attribute.</summary>
        private const string attGrpName = "name";

        /// <summary>Scheme of channel id attribute.</summary>
        private const string attChnlId = "id";

        /// <summary>Scheme of mqtt topic node.</summary>
        private const string nodMqtt = "Mqtt";

        /// <summary>Scheme of mqtt topic attribute.</summary>
        private const string attMqttTopic = "tp";

        /// <summary>Scheme of mqtt sending period attribute.</summary>
        private const string attMqttPeriod = "pr";

        /// <summary>Private channel dispaly group counter.</summary>
        private static int grpCount = 0;

        /// <summary>
        /// The private constructor keeps other code from creating instances; the class is used
        /// through its static methods.
        /// </summary>
        private XmlSerializeDisplayGroups()
        {
        }

        /// <summary>
        /// Write display groups to a xml node.
        /// </summary>
        /// <param name="root">Target node.</param>
        /// <param name="config">Source configuration.</param>
        /// <returns></returns>
        public static bool WriteDisplayGroups(XmlNode root, RecordingConfiguration config)
        {
            // Returns false and writes nothing when the parent has no document or there are no
            // groups. Otherwise it returns true, even if every group is of an unsupported type and
            // the DisplayGroups element stays empty.
            if (root?.OwnerDocument == null || config?.DisplayGroups == null || config.DisplayGroups.Count < 1)
                return false;

            XmlNode nDspGrps = root.AppendChild(root.OwnerDocument.CreateElement(nodDspGrps));

            foreach (IDisplayGroup dGroup in config.DisplayGroups)
            {
                // MqttChannelDisplayGroup also matches here, so its channels are written first and
                // its Mqtt child after them; any other IDisplayGroup is logged and skipped.
                if (dGroup is ChannelDisplayGroup chnlDspGroup)
                {
                    XmlNode nDspGroup = nDspGrps.AppendChild(root.OwnerDocument.CreateElement(nodDspChnlGroup));
                    AddAttribute(nDspGroup, attGrpName, dGroup.Name);

                    foreach (ISignal signal in chnlDspGroup.Channels)
                    {
                        XmlNode childNode = nDspGroup.AppendChild(root.OwnerDocument.CreateElement(nodChnl));
                        AddAttribute(childNode, attChnlId, signal.Identifier);
                    }

                    if (chnlDspGroup is MqttChannelDisplayGroup mqttGroup)
                    {
                        XmlNode childNode = nDspGroup.AppendChild(root.OwnerDocument.CreateElement(nodMqtt));
                        // A null topic is written as an empty string, which is also the reader's
                        // default.
                        AddAttribute(childNode, attMqttTopic, mqttGroup.Topic ?? string.Empty);
                        AddAttribute(childNode, attMqttPeriod, mqttGroup.SendPeriod);
                    }
                }
                else
                    LLog.Warn("XmlSerializeDisplayGroups.Write(): Unknown group type '" + dGroup.GetType().Name + "'.");
            }

            return true;
        }

        /// <summary>
        /// Read display group from an xml node.
        /// </summary>
        /// <param name="root">Source node.</param>
        /// <param name="config">Target configuration.</param>
        public static void ReadDisplayGroups(XmlNode root, RecordingConfiguration config)
        {
            // Only root is checked for null; when a group element is present, config must be
            // non-null and have Signals and DisplayGroups collections.
            if (root == null)
                return;

            XmlNode nDspGrps = root.SelectSingleNode("./" + nodDspGrps);
            if (nDspGrps != null && nDspGrps.HasChildNodes)
            {
                foreach (XmlNode nCurrent in nDspGrps.ChildNodes)
                {
                    // Unknown child elements are logged and skipped, so the channel groups still
                    // load.
                    if (nCurrent.LocalName == nodDspChnlGroup)
                        ReadChannelDisplayGroup(nCurrent, config);
                    else
                        LLog.Warn("XmlSerializeDisplayGroups.Read(): Unknown group type '" + nCurrent.LocalName + "'.");
                }
            }
        }

        /// <summary>
        /// Read <see cref="ChannelDisplayGroup"/> from a xml node.
        /// </summary>
        /// <param name="n">Source node.</param>
        /// <param name="config">Target configuration.</param>
        private static void ReadChannelDisplayGroup(XmlNode n, RecordingConfiguration config)
        {
            string name = GetAttribute(n, attGrpName);

            if (string.IsNullOrEmpty(name))
            {
                LLog.Warn("Reading unnamed channel dislay group");
                // grpCount is static and never reset, so unnamed groups are numbered across all
                // reads in the process: the first becomes No Name 1 and the next No Name 2, even
                // when it comes from a later file.
                name = $"No Name {++grpCount}";
            }

            bool isMqttGroup = false;

            // This first pass only looks for an Mqtt child, because the concrete group type must
            // be chosen before any channel is added.
            if (n.HasChildNodes)
            {
                foreach (XmlNode node in n.ChildNodes)
                {
                    if (node.LocalName == nodMqtt)
                    {
                        isMqttGroup = true;
                        break;
                    }
                }
            }

            ChannelDisplayGroup dGroup = isMqttGroup ? new MqttChannelDisplayGroup() : new ChannelDisplayGroup();
            dGroup.Name = name;

            if (n.HasChildNodes)
            {
                foreach (XmlNode node in n.ChildNodes)
                {
                    if (node.LocalName == nodChnl)
                    {
                        // Identifiers are looked up in config.Signals. A miss, or a signal that is
                        // not a Channel, is skipped without a warning, so the rebuilt group can
                        // hold fewer channels than were written.
                        uint chnlId = (uint)GetUnsignedAttribute(node, attChnlId);
                        ISignal signal;

                        if (config.Signals.TryGetValue(chnlId, out signal))
                        {
                            if (signal is Channel chnl)
                                dGroup.AddChannel(chnl);
                        }
                    }

                    // If several Mqtt children exist, the last one's values win; a missing period
                    // attribute gives 60.
                    if (isMqttGroup && node.LocalName == nodMqtt)
                    {
                        ((MqttChannelDisplayGroup)dGroup).Topic = GetAttribute(node, attMqttTopic, string.Empty);
                        ((MqttChannelDisplayGroup)dGroup).SendPeriod = GetAttribute(node, attMqttPeriod, 60u);
                    }
                }
            }

            // The group is appended after any groups already in the configuration.
            config.DisplayGroups.Add(dGroup);
        }
    }
}
