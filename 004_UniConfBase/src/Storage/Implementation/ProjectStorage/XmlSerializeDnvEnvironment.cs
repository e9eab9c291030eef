/*
 * Writes and reads the DnVision environment settings as a single DnvEnv element under a given
 * parent. The writer emits only non-default values: it leaves out empty strings, non-positive
 * numbers, false flags, the UTC time zone, an empty configuration Guid and an empty device list.
 * The reader fills in exactly those defaults when an attribute is missing, so a round trip
 * restores the same values. Device serial numbers go into a DevLst child as Dev elements that hold
 * the number as text. The auto-split serializer uses the same literal attribute names for its
 * per-instance settings.
 */
using System;
using System.Xml;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataConversion;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    /// <summary>
    /// This class serializes a <see cref="DnvEnvironment"/> instance.
    /// </summary>
    public class XmlSerializeDnvEnvironment : AbstractXmlSerialize
    {
        /// <summary>Schema of DnVision environment node.</summary>
        private const string nodDnvEnv = "DnvEnv";

        /// <summary>Schema of DnVision type attribute.</summary>
        public const string attDnvType = "dnvType";

        /// <summary>Schema of configuration directory attribute.</summary>
        public const string attDirCfg = "dirCfg";

        /// <summary>Schema of logfiles directory attribute.</summary>
        public const string attDirLog = "dirLog";

        /// <summary>Schema of workplace file attribute.</summary>
        public const string attDirWrk = "dirWrk";

        /// <summary>Schema of configuration file attribute.</summary>
        public const string attCfgPrc = "cfgPrc";

        /// <summary>Schema of target configuration file name attribute.</summary>
        public const string attCfgSrv = "cfgSrv";

        /// <summary>Schema of primary user attribute.</summary>
        public const string attPriUser = "priUser";

        /// <summary>Schema of guest user attribute.</summary>
        public const string attGstUser = "gstUser";

        /// <summary>Schema of service name attribute.</summary>
        public const string attSrvName = "srvName";

        /// <summary>Schema of service display name attribute.</summary>
        public const string attSrvDName = "srvDName";

        /// <summary>Schema of service description attribute.</summary>
        public const string attSrvDesc = "srvDesc";

        /// <summary>Schema of service host attribute.</summary>
        public const string attSrvHost = "srvHost";

        /// <summary>Schema of service port attribute.</summary>
        public const string attSrvPort = "srvPort";

        /// <summary>Schema of maximum error retries attribute.</summary>
        public const string attErrMaxRet = "errMaxRet";

        /// <summary>Schema of service attribute.</summary>
        public const string attIsSrv = "isSrv";

        /// <summary>Schema of console attribute.</summary>
        public const string attHasCon = "hasCon";

        /// <summary>Schema of data logger time zone attribute.</summary>
        public const string attTZ = "TZ";

        /// <summary>Schema of workplace cleaner cycle attribute.</summary>
        public const string attWscCyc = "wscCyc";

        /// <summary>Schema of workplace cleaner age attribute.</summary>
        public const string attWscAge = "wscAge";

        /// <summary>Schema of workplace cleaner log file age attribute.</summary>
        public const string attWscLAge = "wscLAge";

        /// <summary>Schema of current configuration guid attribute.</summary>
        public const string attCfgGuid = "cfgGuid";

        /// <summary>Schema of autocemtation devices list node.</summary>
        public const string nodDevLst = "DevLst";

        /// <summary>Schema of autocementation device node.</summary>
        private const string nodDev = "Dev";

        /// <summary>
        /// The private constructor keeps other code from creating instances; the class is used
        /// through its static methods.
        /// </summary>
        private XmlSerializeDnvEnvironment()
        {
        }

        /// <summary>
        /// Write dnv-environment to XML node.
        /// </summary>        
        public static void WriteDnvEnvironment(XmlNode root, DnvEnvironment dnvEnv)
        {
            // Without an environment, or without a parent inside a document, nothing is written;
            // new elements are created through the parent's OwnerDocument.
            if (dnvEnv == null || root?.OwnerDocument == null)
                return;

            XmlNode nDnvEnv = root.AppendChild(root.OwnerDocument.CreateElement(nodDnvEnv));
            // The type is the only value written unconditionally; the reader defaults it to 0 when
            // it is absent.
            AddAttribute(nDnvEnv, attDnvType, dnvEnv.DnvType);

            if (!string.IsNullOrEmpty(dnvEnv.DirConfiguration))
                AddAttribute(nDnvEnv, attDirCfg, dnvEnv.DirConfiguration);
            if (!string.IsNullOrEmpty(dnvEnv.DirLogfiles))
                AddAttribute(nDnvEnv, attDirLog, dnvEnv.DirLogfiles);
            if (!string.IsNullOrEmpty(dnvEnv.DirWorkplace))
                AddAttribute(nDnvEnv, attDirWrk, dnvEnv.DirWorkplace);
            if (!string.IsNullOrEmpty(dnvEnv.FileProcessCfg))
                AddAttribute(nDnvEnv, attCfgPrc, dnvEnv.FileProcessCfg);
            if (!string.IsNullOrEmpty(dnvEnv.FileRemoteDnv))
                AddAttribute(nDnvEnv, attCfgSrv, dnvEnv.FileRemoteDnv);
            if (!string.IsNullOrEmpty(dnvEnv.PrimaryUser))
                AddAttribute(nDnvEnv, attPriUser, dnvEnv.PrimaryUser);
            if (!string.IsNullOrEmpty(dnvEnv.GuestUser))
                AddAttribute(nDnvEnv, attGstUser, dnvEnv.GuestUser);
            if (!string.IsNullOrEmpty(dnvEnv.ServiceName))
                AddAttribute(nDnvEnv, attSrvName, dnvEnv.ServiceName);
            if (!string.IsNullOrEmpty(dnvEnv.ServiceDisplayName))
                AddAttribute(nDnvEnv, attSrvDName, dnvEnv.ServiceDisplayName);
            if (!string.IsNullOrEmpty(dnvEnv.ServiceDescription))
                AddAttribute(nDnvEnv, attSrvDesc, dnvEnv.ServiceDescription);
            if (!string.IsNullOrEmpty(dnvEnv.ServiceHost))
                AddAttribute(nDnvEnv, attSrvHost, dnvEnv.ServiceHost);
            // A port or retry count of zero or less is omitted and reads back as 0.
            if (dnvEnv.ServicePort > 0)
                AddAttribute(nDnvEnv, attSrvPort, dnvEnv.ServicePort);
            if (dnvEnv.ErrorMaxRetries > 0)
                AddAttribute(nDnvEnv, attErrMaxRet, dnvEnv.ErrorMaxRetries);

            // Booleans appear only when true, so a missing attribute reads as false.
            if (dnvEnv.IsService)
                AddAttribute(nDnvEnv, attIsSrv, dnvEnv.IsService);
            if (dnvEnv.HasConsole)
                AddAttribute(nDnvEnv, attHasCon, dnvEnv.HasConsole);

            // The time zone is stored only when its Id differs from UTC's Id, compared
            // case-insensitively with the invariant culture, so an Id that differs from UTC's only
            // in letter case is also left out.
            if (dnvEnv.LogTimeZone.Id != null && string.Compare(TimeZoneInfo.Utc.Id, dnvEnv.LogTimeZone.Id, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.CompareOptions.IgnoreCase) != 0)
                AddAttribute(nDnvEnv, attTZ, dnvEnv.LogTimeZone.Id);
            if (dnvEnv.WorkspaceCleanCycle > 0)
                AddAttribute(nDnvEnv, attWscCyc, dnvEnv.WorkspaceCleanCycle);
            if (dnvEnv.WorkspaceCleanAge > 0)
                AddAttribute(nDnvEnv, attWscAge, dnvEnv.WorkspaceCleanAge);
            if (dnvEnv.WorkspaceLogCleanAge > 0)
                AddAttribute(nDnvEnv, attWscLAge, dnvEnv.WorkspaceLogCleanAge);

            // An empty Guid is skipped; any other Guid is written in the hyphenated D format,
            // which the reader parses back.
            if (dnvEnv.CurrentConfig != Guid.Empty)
                AddAttribute(nDnvEnv, attCfgGuid, dnvEnv.CurrentConfig.ToString("D"));

            // The DevLst element is created only when at least one device exists, so an empty list
            // leaves no list element behind.
            if (dnvEnv.DeviceList != null && dnvEnv.DeviceList.Count > 0)
            {
                XmlNode nDevices = nDnvEnv.AppendChild(nDnvEnv.OwnerDocument.CreateElement(nodDevLst));

                // Each serial number is stored as the element's text content, not as an attribute.
                foreach (string sn in dnvEnv.DeviceList)
                    nDevices.AppendChild(nDnvEnv.OwnerDocument.CreateElement(nodDev)).InnerText = sn;
            }
        }

        /// <summary>
        /// Read dnv-environment from xml node.
        /// </summary>        
        public static DnvEnvironment ReadDnvEnvironment(XmlNode root)
        {
            // Returns null for a null root, and also when root has no direct DnvEnv child, so
            // callers must handle a missing environment.
            if (root == null)
                return null;

            DnvEnvironment result = null;

            XmlNode nDnvEnv = root.SelectSingleNode("./" + nodDnvEnv);
            if (nDnvEnv != null)
            {
                result = new DnvEnvironment
                {
                    DnvType = GetAttribute(nDnvEnv, attDnvType, 0),
                    DirConfiguration = GetAttribute(nDnvEnv, attDirCfg, string.Empty),
                    DirLogfiles = GetAttribute(nDnvEnv, attDirLog, string.Empty),
                    DirWorkplace = GetAttribute(nDnvEnv, attDirWrk, string.Empty),
                    FileProcessCfg = GetAttribute(nDnvEnv, attCfgPrc, string.Empty),
                    FileRemoteDnv = GetAttribute(nDnvEnv, attCfgSrv, string.Empty),
                    PrimaryUser = GetAttribute(nDnvEnv, attPriUser, string.Empty),
                    GuestUser = GetAttribute(nDnvEnv, attGstUser, string.Empty),
                    ServiceName = GetAttribute(nDnvEnv, attSrvName, string.Empty),
                    ServiceDisplayName = GetAttribute(nDnvEnv, attSrvDName, string.Empty),
                    ServiceDescription = GetAttribute(nDnvEnv, attSrvDesc, string.Empty),
                    ServiceHost = GetAttribute(nDnvEnv, attSrvHost, string.Empty),
                    ErrorMaxRetries = GetAttribute(nDnvEnv, attErrMaxRet, 0),
                    ServicePort = GetAttribute(nDnvEnv, attSrvPort, 0),
                    IsService = GetAttribute(nDnvEnv, attIsSrv, false),
                    HasConsole = GetAttribute(nDnvEnv, attHasCon, false)
                };

                // A missing TZ attribute requests UTC's own Id. An Id the system does not know, or
                // any other failure of the lookup, also falls back to UTC instead of aborting the
                // read.
                try { result.LogTimeZone = TimeZoneInfo.FindSystemTimeZoneById(GetAttribute(nDnvEnv, attTZ, TimeZoneInfo.Utc.Id)); }
                catch { result.LogTimeZone = TimeZoneInfo.Utc; }

                result.WorkspaceCleanCycle = GetAttribute(nDnvEnv, attWscCyc, 0);
                result.WorkspaceCleanAge = GetAttribute(nDnvEnv, attWscAge, 0);
                result.WorkspaceLogCleanAge = GetAttribute(nDnvEnv, attWscLAge, 0);
                // The default string is Guid.Empty in D format, so a missing attribute yields
                // Guid.Empty; a value that is not a valid Guid makes the Guid constructor throw,
                // and the read fails.
                result.CurrentConfig = new Guid(GetAttribute(nDnvEnv, attCfgGuid, Guid.Empty.ToString("D")));

                XmlNode nDeviceList = nDnvEnv.SelectSingleNode("./" + nodDevLst);
                if (nDeviceList != null)
                {
                    // Every child of DevLst is read through its inner text without checking its
                    // name, and empty texts are skipped.
                    foreach (XmlNode nCurrent in nDeviceList.ChildNodes)
                    {
                        string sn = nCurrent.InnerText;
                        if (!string.IsNullOrEmpty(sn))
                            result.DeviceList.Add(sn);
                    }
                }
            }
            return result;
        }
    }
}
