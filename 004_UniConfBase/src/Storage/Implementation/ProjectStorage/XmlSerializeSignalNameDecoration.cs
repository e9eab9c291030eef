/*
 * Stores a SignalNameDecoration as one SignalNameDecoration child element: an active attribute
 * plus one attribute per feature flag that is set. WriteDecorationDef appends the element and
 * skips unset flags; ReadDecorationDef looks for the element directly under root and rebuilds
 * Features from the attributes, treating a missing one as false, so SourceName|Module written as
 * srcName and module reads back as SourceName|Module.
 */
using DE.Velmerix.UniConf.Base.Model;
using System.Xml;
using static DE.Velmerix.UniConf.Base.Model.SignalNameDecoration;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    public class XmlSerializeSignalNameDecoration : AbstractXmlSerialize
    {
        private const string NodDeco = "SignalNameDecoration";

        private const string AttActive = "active";
        private const string AttSrcName = "srcName";
        private const string AttSrcDbName = "srcDbName";
        private const string AttDevice = "device";
        private const string AttMsg = "msg";
        private const string AttModule = "module";

        public static void WriteDecorationDef(XmlNode root, SignalNameDecoration deco)
        {
            // Needs an element inside a document: for a null root or an XmlDocument itself, whose
            // OwnerDocument is null, nothing is written.
            if ((deco == null) || (root?.OwnerDocument == null))
                return;

            XmlNode node = root.AppendChild(root.OwnerDocument.CreateElement(NodDeco));
            AddAttribute(node, AttActive, deco.Active);
            if ((deco.Features & eFeatures.SourceName) != 0)
                AddAttribute(node, AttSrcName, true);
            if ((deco.Features & eFeatures.SourceDBName) != 0)
                AddAttribute(node, AttSrcDbName, true);
            if ((deco.Features & eFeatures.Device) != 0)
                AddAttribute(node, AttDevice, true);
            if ((deco.Features & eFeatures.Message) != 0)
                AddAttribute(node, AttMsg, true);
            if ((deco.Features & eFeatures.Module) != 0)
                AddAttribute(node, AttModule, true);
        }

        public static void ReadDecorationDef(XmlNode root, SignalNameDecoration deco)
        {
            if ((root == null) || (deco == null))
                return;

            // Only a direct child is considered; without one, deco keeps its current values.
            XmlNode node = root.SelectSingleNode("./" + NodDeco);
            if (node != null)
            {
                deco.Active = GetAttribute(node, AttActive, false); 
                // Starts from None so flags set before reading don't survive when the stored
                // element lacks them.
                deco.Features = eFeatures.None;
                if (GetAttribute(node, AttSrcName, false))
                    deco.Features |= eFeatures.SourceName;
                if (GetAttribute(node, AttSrcDbName, false))
                    deco.Features |= eFeatures.SourceDBName;
                if (GetAttribute(node, AttDevice, false))
                    deco.Features |= eFeatures.Device;
                if (GetAttribute(node, AttMsg, false))
                    deco.Features |= eFeatures.Message;
                if (GetAttribute(node, AttModule, false))
                    deco.Features |= eFeatures.Module;
            }
        }
    }
}
