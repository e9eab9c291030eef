/*
 * Saves and restores the auto-split settings as one DcAutoSplit element under a caller-supplied
 * parent node. The writer always records the active flag and the bucket size. It adds one
 * DcInstance element per LastConfig entry only while the flag is set, with the instance's optional
 * text settings and port as attributes and its logger serial numbers as Dev children. The reader
 * fills an existing AutoSplitData in place rather than returning a new one, and it reads instances
 * whether or not the active flag is set.
 */
using System.Xml;
using DE.Velmerix.UniConf.Base.Model;
using static DE.Velmerix.UniConf.Base.Model.Conversion;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    public abstract class XmlSerializeAutoSplit : AbstractXmlSerialize
    {
        /// <summary>Scheme AutoSplit node</summary>
        private const string nodAutoSplit = "DcAutoSplit";

        /// <summary>Scheme of DC instance nodes</summary>
        private const string nodDcInst = "DcInstance";

        /// <summary>Scheme of Device node</summary>
        private const string nodDev = "Dev";

        /// <summary>Scheme of active attribute</summary>
        private const string attActive = "active";

        /// <summary>Scheme of bucket size attribute</summary>
        private const string attBucket = "bucket";

        /// <summary>Scheme of serial number attribute</summary>
        private const string attSerNum = "serNum";

        /// <summary>
        /// Write AutoSplit configuration to a xml node.
        /// </summary>
        /// <param name="root">Target node.</param>
        /// <param name="autoSplit">Source value.</param>
        public static void WriteAutoSplitData(XmlNode root, AutoSplitData autoSplit)
        {
            // New elements are created through OwnerDocument, so the parent must belong to a
            // document; a null source or an unattached parent writes nothing.
            if (autoSplit == null || root?.OwnerDocument == null)
                return;

            XmlNode nAutoSplit = root.AppendChild(root.OwnerDocument.CreateElement(nodAutoSplit));
            AddAttribute(nAutoSplit, attActive, autoSplit.DnvAutoSplit);
            AddAttribute(nAutoSplit, attBucket, autoSplit.AutoSplitSize);

            // When auto-split is off, the instance list is not written, so reading the node back
            // adds no instances even if LastConfig held some.
            if (autoSplit.DnvAutoSplit)
            {
                foreach (AutoSplitInstance instance in autoSplit.LastConfig)
                {
                    XmlNode nInstance = nAutoSplit.AppendChild(nAutoSplit.OwnerDocument.CreateElement(nodDcInst));
                    // Null or empty strings are left out instead of being written as empty
                    // attributes, and the reader's string.Empty defaults turn them back into empty
                    // strings. The attribute names match the environment serializer's constants
                    // for the same settings.
                    if (!string.IsNullOrEmpty(instance.DirConfiguration))
                        AddAttribute(nInstance, "dirCfg", instance.DirConfiguration);
                    if (!string.IsNullOrEmpty(instance.DirLogfiles))
                        AddAttribute(nInstance, "dirLog", instance.DirLogfiles);
                    if (!string.IsNullOrEmpty(instance.DirWorkplace))
                        AddAttribute(nInstance, "dirWrk", instance.DirWorkplace);
                    if (!string.IsNullOrEmpty(instance.FileProcessCfg))
                        AddAttribute(nInstance, "cfgPrc", instance.FileProcessCfg);
                    if (!string.IsNullOrEmpty(instance.FileRemoteDnv))
                        AddAttribute(nInstance, "cfgSrv", instance.FileRemoteDnv);
                    if (!string.IsNullOrEmpty(instance.PrimaryUser))
                        AddAttribute(nInstance, "priUser", instance.PrimaryUser);
                    if (!string.IsNullOrEmpty(instance.ServiceName))
                        AddAttribute(nInstance, "srvName", instance.ServiceName);
                    if (!string.IsNullOrEmpty(instance.ServiceDisplayName))
                        AddAttribute(nInstance, "srvDName", instance.ServiceDisplayName);
                    if (!string.IsNullOrEmpty(instance.ServiceHost))
                        AddAttribute(nInstance, "srvHost", instance.ServiceHost);
                    // A port of zero or less is omitted and reads back as 0.
                    if (instance.ServicePort > 0)
                        AddAttribute(nInstance, "srvPort", instance.ServicePort);

                    // Each logger serial number becomes its own Dev child with a serNum attribute,
                    // in list order.
                    foreach (string log in instance.Loggers)
                        AddAttribute(nInstance.AppendChild(nAutoSplit.OwnerDocument.CreateElement(nodDev)), attSerNum, log);
                }
            }
        }

        /// <summary>
        /// Read AutoSplit configuration from a xml node.
        /// </summary>
        /// <param name="root">Source node.</param>
        /// <param name="autoSplit">Target value.</param>
        public static void ReadAutoSplitData(XmlNode root, AutoSplitData autoSplit)
        {
            // Returns silently on null input and leaves the target untouched.
            if (root == null || autoSplit == null)
                return;

            // Only a direct DcAutoSplit child of root is considered; without one, the target keeps
            // its current values.
            XmlNode nAutoSplit = root.SelectSingleNode("./" + nodAutoSplit);
            if (nAutoSplit != null)
            {
                autoSplit.DnvAutoSplit = GetAttribute(nAutoSplit, attActive, false);
                // A missing bucket attribute gives a size of 10, and a missing active attribute
                // gives false.
                autoSplit.AutoSplitSize = GetAttribute(nAutoSplit, attBucket, 10);

                // Child nodes with any other name, including comments or text nodes, are skipped.
                foreach (XmlNode nInstance in nAutoSplit.ChildNodes)
                {
                    if (nInstance.LocalName != nodDcInst)
                        continue;

                    // Each missing attribute falls back to an empty string, or to 0 for the port,
                    // which matches what the writer leaves out.
                    AutoSplitInstance instance = new AutoSplitInstance()
                    {
                        DirConfiguration = GetAttribute(nInstance, "dirCfg", string.Empty),
                        DirLogfiles = GetAttribute(nInstance, "dirLog", string.Empty),
                        DirWorkplace = GetAttribute(nInstance, "dirWrk", string.Empty),
                        FileProcessCfg = GetAttribute(nInstance, "cfgPrc", string.Empty),
                        FileRemoteDnv = GetAttribute(nInstance, "cfgSrv", string.Empty),
                        PrimaryUser = GetAttribute(nInstance, "priUser", string.Empty),
                        ServiceName = GetAttribute(nInstance, "srvName", string.Empty),
                        ServiceDisplayName = GetAttribute(nInstance, "srvDName", string.Empty),
                        ServiceHost = GetAttribute(nInstance, "srvHost", string.Empty),
                        ServicePort = GetAttribute(nInstance, "srvPort", 0)
                    };

                    foreach (XmlNode nDev in nInstance.ChildNodes)
                    {
                        if (nDev.LocalName != nodDev)
                            continue;

                        // Dev children with no serial number or an empty one are dropped.
                        string sn = GetAttribute(nDev, attSerNum, string.Empty);
                        if (!string.IsNullOrEmpty(sn))
                            instance.Loggers.Add(sn);
                    }
                    // Instances are appended, so entries already in LastConfig are kept, and
                    // reading the same node twice adds them twice.
                    autoSplit.LastConfig.Add(instance);
                }
            }
        }
    }
}
