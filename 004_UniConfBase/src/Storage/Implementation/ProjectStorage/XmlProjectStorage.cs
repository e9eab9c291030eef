/*
 * Reads and writes a project as an XML document whose Project root carries the name, API levels,
 * an optional configuration GUID and the ids of the active conversion and transport, plus three
 * child lists: DataConversions, TransportConfigurationList and DataLoggerList. Load parses
 * conversions first, then transport configurations, then loggers, and fills two id dictionaries on
 * the way so that loggers and the root's active entries can point back at the same objects. Write
 * empties the inherited Xml document, rebuilds the tree from the project model with per-type
 * writer methods, and then calls the base Write to persist it. Output formats, segmentations,
 * loggers and storages are told apart on both sides by a "type" attribute holding the runtime
 * class name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.OutputFormat;
using DE.Velmerix.UniConf.Base.Model.Segmentations;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage {
    /// <summary>
    /// Stores a UniConf project respectively parameters for UniConf inside an XML file.
    /// </summary>
    public class XmlProjectStorage : XmlBasicStorage, IProjectStorage {
        /// <summary>
        /// Maps a transport configuration Id to the object read from TransportConfigurationList.
        /// ReadTransportConfiguations fills it, and ReadLogger and the root's activeTransport
        /// attribute look entries up in it. It is cleared at the start of each read, so it only
        /// reflects the last loaded document.
        /// </summary>
        private readonly Dictionary<uint, TransportConfiguration> configurations;
        /// <summary>
        /// Maps a conversion Id to the object read from DataConversions. ReadConversions fills it
        /// and clears it before each read. ReadLogger's "conversion" attribute and the root's
        /// activeConversion attribute are resolved against it.
        /// </summary>
        private readonly Dictionary<uint, Conversion> conversions;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlProjectStorage"></see> class.
        /// </summary>
        internal XmlProjectStorage() {
            // Both lookups start empty and are filled only during Load.
            configurations = new Dictionary<uint, TransportConfiguration>();
            conversions = new Dictionary<uint, Conversion>();
        }

        /// <summary>
        /// This Method can be used before you try an object-loading, to guarantee
        /// that this class can handle this file.
        /// </summary>
        /// <param name="filePath">The file path to the object.</param>
        /// <returns>
        /// True if this class can load this object.
        /// </returns>
        public override bool CanHandle(string filePath) {
            // Passes the expected root element name "Project" and the version "1.00" to the base
            // check; this is the same fileVersion that Write stamps on the root.
            return this.CanHandle(filePath, "Project", "1.00");
        }

        /// <summary>
        /// This Method can be used before you try an object-loading, to guarantee
        /// that this class can handle this file.
        /// </summary>
        /// <param name="stream">The stream from which to load the project.</param>
        /// <param name="fileName">Name of the file represented by the <paramref name="stream"/>.</param>
        /// <returns>
        /// True if this class can load this object.
        /// </returns>
        public override bool CanHandle(Stream stream, string fileName) {
            // Stream variant of the same check, using the same root name and version as the path
            // overload.
            return this.CanHandle(stream, fileName, "Project", "1.00");
        }

        /// <summary>
        /// Loads the xml file and parses its objects into project structure.
        /// </summary>
        public Project Load() {
            // Either a file Location or a StreamLocation must already be set on the base storage,
            // because Load parses the base class's Xml document and never opens anything itself.
            if (this.Location == null && this.StreamLocation == null) {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
            }

            // If the base document has no root element, Load returns null instead of an empty
            // project.
            var docRoot = Xml.DocumentElement;

            if (docRoot == null) {
                return null;
            }

            // now parsing documents root
            var result = new Project {
                FileName        = Location != null ? Location.ToString() : "Stream",
                Name            = GetAttribute(docRoot, "name"),
                ApiLevel        = GetSignedAttribute(docRoot, "apiLevel"),
                ApiLevel3       = GetSignedAttribute(docRoot, "apiLevel3"),
            };

            // The configuration GUID is optional, and only a non-empty value creates a
            // RecordingConfiguration. A malformed value makes the Guid constructor throw
            // FormatException out of Load.
            var guid = GetAttribute(docRoot, "configuration");
            if (!string.IsNullOrEmpty(guid)) {
                result.Configuration = new RecordingConfiguration { Guid = new Guid(guid) };
            }

            // The three lists are located first and parsed afterwards in a fixed order, whatever
            // their order in the file, because loggers refer to conversions and transports by id.
            // If a list element appears twice, the last one wins.
            XmlNode dataConversions = null, trasportsConfigs = null, dataLogger = null;
            foreach (XmlNode subNode in docRoot.ChildNodes) {
                if (subNode.Name == "DataConversions") {
                    dataConversions = subNode;
                } else if (subNode.Name == "DataLoggerList") {
                    dataLogger = subNode;
                } else if (subNode.Name == "TransportConfigurationList") {
                    trasportsConfigs = subNode;
                }
            }

            // Conversions are read before loggers so that ReadLogger can find their ids in the
            // conversions dictionary.
            if (dataConversions != null) {
                this.ReadConversions(dataConversions.ChildNodes, result);
            }
            // Transport configurations are likewise read before loggers so that the "transport"
            // ids of loggers can be resolved.
            if (trasportsConfigs != null) {
                this.ReadTransportConfiguations(trasportsConfigs.ChildNodes, result);
            }
            // Loggers come last, once both dictionaries are complete.
            if (dataLogger != null) {
                this.ReadLogger(dataLogger.ChildNodes, result);
            }

            // go thru and set the appropriate active conversion and transport configuration
            uint id = GetUnsignedAttribute(docRoot, "activeTransport");
            // An id that is not in the dictionary leaves the active entry unset instead of
            // failing. For example, activeTransport="3" with transports of ids 1 and 3 selects the
            // one with id 3.
            if (this.configurations.ContainsKey(id)) {
                result.ActiveTransportConfiguration = this.configurations[id];
            }
            // Same lookup for the active conversion, against the dictionary filled by
            // ReadConversions.
            id = GetUnsignedAttribute(docRoot, "activeConversion");
            if (this.conversions.ContainsKey(id)) {
                result.ActiveConversion = this.conversions[id];
            }

            return result;
        }

        /// <summary>
        /// Writes the project file.
        /// </summary>
        /// <param name="project">Project file which should be saved</param>
        /// <returns>True if the save-routine is successfull</returns>
        /// <exception cref="InvalidOperationException">if there is no openend File</exception>
        public bool Write(Project project) {
            // The result stays true unless the base Write throws IOException. Any other exception
            // from building or saving the tree propagates to the caller.
            bool result = true;
            // Write needs a file Location; unlike Load, a stream location alone is not enough.
            if (Location == null) {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
            }

            // A storage that never loaded anything gets a fresh document here.
            if (Xml == null) {
                Xml = new XmlDocument();
            }
            
            // RemoveAll discards the whole previous tree, so the file is rebuilt only from the
            // model, and any XML content this class does not model is dropped on save.
            Xml.RemoveAll();

            var root = Xml.CreateElement("Project");
            Xml.AppendChild(root);

            // This "1.00" is the version that both CanHandle overloads check for when reading.
            XmlAttribute dynamicAttribute = Xml.CreateAttribute("fileVersion");
            dynamicAttribute.Value = "1.00";
            root.Attributes.Append(dynamicAttribute);

            dynamicAttribute       = Xml.CreateAttribute("name");
            dynamicAttribute.Value = project.Name;
            root.Attributes.Append(dynamicAttribute);

            // API Level
            AddAttribute(root, "apiLevel", project.ApiLevel);
            // Both API levels are written on every save, while Load reads them with
            // GetSignedAttribute.
            AddAttribute(root, "apiLevel3", project.ApiLevel3);
            // The configuration attribute is written only when set, matching the optional read in
            // Load.
            if (project.Configuration != null) {
                dynamicAttribute       = Xml.CreateAttribute("configuration");
                dynamicAttribute.Value = project.Configuration.Guid.ToString();
                root.Attributes.Append(dynamicAttribute);
            }

            // Active entries are stored as ids only. Load resolves them against the written lists,
            // so ids must be unique within each list; a duplicate makes Dictionary.Add throw
            // ArgumentException on the next Load.
            if (project.ActiveConversion != null) {
                AddAttribute(root, "activeConversion", project.ActiveConversion.Id);
            }
            if (project.ActiveTransportConfiguration != null) {
                AddAttribute(root, "activeTransport", project.ActiveTransportConfiguration.Id);
            }
            
            // The lists are written in this order: conversions, transports, loggers. Load does not
            // depend on this order because it searches the root's children by name.
            this.WriteConversions(project.DataConversions, root);
            this.WriteTransport(project.TransportConfigurations, root);
            this.WriteLogger(project.DataLogger, root);

            // Only IOException is turned into a false result; all other failures from the base
            // Write still throw.
            try {
                base.Write();
            } catch (IOException) {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Resolves a logger class by name through reflection and creates it with a public
        /// parameterless constructor. Names that cannot be resolved, abstract types, types that do
        /// not implement IDataLogger and types without such a constructor all end up as a new
        /// UniCan2Logger.
        /// </summary>
        private static IDataLogger CreateLogger(string type) {
            IDataLogger result = null;

            // if there is no period in the name we suppose that it's the old naming convention
            if (!type.Contains(".")) {
                // WriteLogger stores only the short class name, which never contains a period, so
                // saved files always take this path. For example, "UniCan2Logger" becomes
                // AbstractLogger's namespace plus ".UniCan2Logger", and a logger class in another
                // namespace loads as the fallback.
                type = typeof(AbstractLogger).Namespace + "." + type;
            }

            // Without an assembly name, Type.GetType searches only the calling assembly and the
            // core library, and it returns null for a name it cannot find.
            Type t = Type.GetType(type);
            // Abstract types and types outside IDataLogger are dropped here, so the constructor
            // lookup below only runs on instantiable logger classes.
            if (t != null && (t.IsAbstract || !typeof(IDataLogger).IsAssignableFrom(t))) {
                t = null;
            }
            // GetConstructor with Type.EmptyTypes finds only a public parameterless instance
            // constructor; if there is none, the fallback is used.
            ConstructorInfo info = (t != null) ? t.GetConstructor(Type.EmptyTypes) : null;
            if (info != null) {
                result = info.Invoke(null) as IDataLogger;
            }

            // fallback
            return result ?? new UniCan2Logger();
        }

        /// <summary>
        /// Only Segmentation children are considered. Entries whose type ReadSegmentation does not
        /// know come back null and are skipped, so unknown segmentations vanish silently.
        /// </summary>
        private static void ReadSegmentations(XmlNode node, IOutputFormat output) {
            foreach (XmlNode it in node.ChildNodes) {
                if (it.Name != "Segmentation") {
                    continue;
                }
                var sg = ReadSegmentation(it);
                if (sg != null) {
                    output.AddSegmentation(sg);
                }
            }
        }

        /// <summary>
        /// Chooses the segmentation class from the "type" attribute, which WriteSegmentation fills
        /// with the runtime class name. Type-specific values are read first; name, comment and id
        /// are then applied to every recognized type. TriggerSegmentation has no attributes of its
        /// own.
        /// </summary>
        private static ISegmentation ReadSegmentation(XmlNode node) {
            ISegmentation result = null;
            var type = GetAttribute(node, "type");

            // The strings compared here must match the class names exactly, because the writer
            // uses GetType().Name.
            if (type == "PowerSegmentation") {
                result = ReadPowerSegmentation(node);
            } else if (type == "RebootSegmentation") {
                result = ReadRebootSegmentation(node);
            } else if (type == "RecordingSegmentation") {
                result = ReadRecordingSegmentation(node);
            } else if (type == "TimeBasedSegmentation") {
                result = ReadTimeBasedSegmentation(node);
            } else if (type == typeof(TriggerSegmentation).Name) {
                result = new TriggerSegmentation();
            } else if (type == "FrequentSegmentation") {
                result = ReadFrequentSegmentation(node);
            }

            // The common attributes are applied only once a recognized type was created; for an
            // unknown type, null is returned untouched.
            if (result != null) {
                result.Comment = GetAttribute(node, "comment");
                result.Name = GetAttribute(node, "name");
                result.Id = GetUnsignedAttribute(node, "id");
            }
            return result;
        }

        /// <summary>
        /// PowerSegmentation has no attributes of its own. It returns null only when called with a
        /// null node.
        /// </summary>
        private static ISegmentation ReadPowerSegmentation(XmlNode node) {
            ISegmentation result = null;
            if (node != null) {
                result = new PowerSegmentation();
            }
            return result;
        }

        /// <summary>
        /// RecordingSegmentation likewise carries only the common attributes.
        /// </summary>
        private static ISegmentation ReadRecordingSegmentation(XmlNode node) {
            ISegmentation result = null;
            if (node != null) {
                result = new RecordingSegmentation();
            }
            return result;
        }

        /// <summary>
        /// timeBase is read as unsigned and cast to TimeBase. startTime holds DateTime ticks as
        /// written from StartTime.Ticks, and new DateTime(ticks) restores it with an unspecified
        /// Kind. For example, 0 ticks gives DateTime.MinValue, and ticks out of range throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static ISegmentation ReadTimeBasedSegmentation(XmlNode node) {
            var result = new TimeBasedSegmentation {
                             TimeBaseValue = (TimeBase) GetUnsignedAttribute(node, "timeBase")
                         };
            var tempVal = GetLongAttribute(node, "startTime");
            result.StartTime = new DateTime(tempVal);

            return result;
        }

        /// <summary>
        /// gapTime is copied unchanged into GapTime, mirroring the RebootSegmentation writer.
        /// </summary>
        private static ISegmentation ReadRebootSegmentation(XmlNode node) {
            return new RebootSegmentation { GapTime = GetUnsignedAttribute(node, "gapTime") };
        }

        /// <summary>
        /// The attribute is named segCnt in the file but feeds SegPerHour; the writer uses the same
        /// pairing.
        /// </summary>
        private static ISegmentation ReadFrequentSegmentation(XmlNode node) {
            return new FrequentSegmentation { SegPerHour = GetUnsignedAttribute(node, "segCnt") };
        }

        /// <summary>
        /// A missing cmpr defaults to 0 and a missing ver to 320. WriteChannelMdfOutput emits ver
        /// and cmpr only for versions of 400 and above, so a lower version reads back as 320 with
        /// compression 0.
        /// </summary>
        private static IOutputFormat ReadChannelMdfFormat(XmlNode node) {
            return new ChannelMdfOutput {
                                            Author = GetAttribute(node, "author"),
                                            Department = GetAttribute(node, "department"),
                                            Project = GetAttribute(node, "project"),
                                            Subject = GetAttribute(node, "subject"),
                                            MdfGroupComment = GetAttribute(node, "mdfGroup"),
                                            Compression = GetAttribute(node, "cmpr", 0),
                                            MdfVersion = GetAttribute(node, "ver", 320)
                                        };
        }

        /// <summary>
        /// The locale, together with its number format and date and time patterns, is rebuilt by
        /// ExtractLocale. The channel comment is added afterwards by ReadFormat.
        /// </summary>
        private static IOutputFormat ReadChannelTextFormat(XmlNode node) {
            return new ChannelTextOutput {
                                             ChannelData = GetBooleanAttribute(node, "channelData"),
                                             ColumnSeparator = GetAttribute(node, "columnSeparator"),
                                             ErrorValue = GetAttribute(node, "errorValue"),
                                             Locale = ExtractLocale(node),
                                             ReplaceMissings = GetBooleanAttribute(node, "replace")
                                         };
        }

        /// <summary>
        /// Reads the four flags that WriteMessageTextOutput emits. The interface comment is added
        /// separately by ReadFormat.
        /// </summary>
        private static IOutputFormat ReadMessageTextFormat(XmlNode node) {
            return new MessageTextOutput {
                                             AbsoluteTime = GetBooleanAttribute(node, "absoluteTime"),
                                             DecimalOutput = GetBooleanAttribute(node, "decimal"),
                                             NoLongMessages = GetBooleanAttribute(node, "noLongMsg"),
                                             NoJ1939Format = GetBooleanAttribute(node, "noJ1939Form")
                                         };
        }

        /// <summary>
        /// Only the two message flags apply to this format; absoluteTime and decimal are not read
        /// for it.
        /// </summary>
        private static IOutputFormat ReadMessagePeakFormat(XmlNode node) {
            return new MessagePeakOutput {
                NoLongMessages = GetBooleanAttribute(node, "noLongMsg"),
                NoJ1939Format = GetBooleanAttribute(node, "noJ1939Form")
            };
        }

        /// <summary>
        /// The ver default here is 410 rather than 320, and the writer always emits ver and cmpr
        /// for this format, so saved values come back as written.
        /// </summary>
        private static IOutputFormat ReadMessageMdf4Format(XmlNode node) {
            return new MessageMdf4Output {
                                             Author = GetAttribute(node, "author"),
                                             Department = GetAttribute(node, "department"),
                                             Project = GetAttribute(node, "project"),
                                             Subject = GetAttribute(node, "subject"),
                                             Compression = GetAttribute(node, "cmpr", 0),
                                             MdfVersion = GetAttribute(node, "ver", 410)
                                         };
        }

        /// <summary>
        /// Shared by both channel output types; ReadFormat calls it right after the type-specific
        /// reader.
        /// </summary>
        private static void ReadChannelOutput(XmlNode node, AbstractChannelOutput result) {
            result.ChannelCommentPattern = GetAttribute(node, "channelComment");
        }

        /// <summary>
        /// Uses the same 320 default as the channel MDF reader, and its writer also omits ver and
        /// cmpr below version 400.
        /// </summary>
        private static IOutputFormat ReadLoggingMdfOutput(XmlNode node) {
            return new LoggingMdfOutput {
                Author          = GetAttribute(node, "author"),
                Department      = GetAttribute(node, "department"),
                Project         = GetAttribute(node, "project"),
                Subject         = GetAttribute(node, "subject"),
                Compression     = GetAttribute(node, "cmpr", 0),
                MdfVersion      = GetAttribute(node, "ver", 320)
            };
        }

        /// <summary>
        /// The block-read fields are plain strings plus the incomplete flag, mirroring
        /// WriteBlockReadOutput.
        /// </summary>
        private static IOutputFormat ReadBlockRead(XmlNode node) {
            return new BlockReadOutput {
                Description = GetAttribute(node, "description"),
                ModuleName = GetAttribute(node, "module"),
                Revision = GetAttribute(node, "revision"),
                Version = GetAttribute(node, "version"),
                SaveIncomplete = GetBooleanAttribute(node, "incomplete")
            };
        }

        /// <summary>
        /// The CSV logging format shares ExtractLocale with the channel text format, so both use
        /// the same locale encoding.
        /// </summary>
        private static IOutputFormat ReadLoggingCsvOutput(XmlNode node) {
            return new LoggingCsvOutput {
                                            ColumnSeparator = GetAttribute(node, "columnSeparator"),
                                            Locale = ExtractLocale(node)
                                        };
        }

        /// <summary>
        /// Builds a CultureInfo from the "locale" attribute and then overrides it from the same
        /// element. A NumberFormatInfo child, deserialized with XmlSerializer, replaces the number
        /// format; "date" sets ShortDatePattern and "timeBase" sets ShortTimePattern. Without a
        /// locale attribute, CurrentCulture is returned unchanged. This reverses WriteLocale and
        /// the locale part of WriteChannelTextFormat.
        /// </summary>
        private static CultureInfo ExtractLocale(XmlNode node) {
            CultureInfo result;
            var locale = GetAttribute(node, "locale");
            if (!string.IsNullOrEmpty(locale)) {
                // XmlSerializer names the root element after the type, so the child to look for is
                // called "NumberFormatInfo"; AppendNodeTree copied it under this format element
                // when saving.
                Type numberFormatInfo = typeof(NumberFormatInfo);
                // A CultureInfo made with its constructor is writable, which the NumberFormat and
                // DateTimeFormat assignments below need. An unknown culture name throws
                // CultureNotFoundException.
                result = new CultureInfo(locale);
                foreach (XmlNode subNode in node.ChildNodes) {
                    if (subNode.Name == numberFormatInfo.Name) {
                        XmlSerializer xs = new XmlSerializer(numberFormatInfo);
                        StringReader reader = new StringReader(subNode.OuterXml);
                        // If several NumberFormatInfo children are present, the last one
                        // deserialized wins.
                        result.NumberFormat = xs.Deserialize(reader) as NumberFormatInfo;
                    }
                }

                var dateFormat = GetAttribute(node, "date");
                if (!string.IsNullOrEmpty(dateFormat)) {
                    // Empty patterns are ignored, so the culture's own short date pattern remains.
                    result.DateTimeFormat.ShortDatePattern = dateFormat;
                }

                var timeFormat = GetAttribute(node, "timeBase");
                if (!string.IsNullOrEmpty(timeFormat)) {
                    result.DateTimeFormat.ShortTimePattern = timeFormat;
                }
            }
            else {
                // No overrides are applied in this branch, so the format uses the culture of the
                // current thread at load time.
                result = CultureInfo.CurrentCulture;
            }
            return result;
        }

        /// <summary>
        /// Reads the same two flags that WriteLoggingAscOutput writes.
        /// </summary>
        private static IOutputFormat ReadLoggingAscOutput(XmlNode node) {
            return new LoggingAscOutput {
                AbsoluteTime = GetBooleanAttribute(node, "absoluteTime"),
                DecimalOutput = GetBooleanAttribute(node, "decimal")
                                     };
        }

        /// <summary>
        /// Reads the three flags that WriteProgramConfigOutput emits, in any order.
        /// </summary>
        private static IOutputFormat ReadProgramConfigFormat(XmlNode node) {
            return new ProgramConfigOutput {
                Compressed = GetBooleanAttribute(node, "compressed"),
                Measurement = GetBooleanAttribute(node, "measurement"),
                Transport = GetBooleanAttribute(node, "transport")
            };
        }

        /// <summary>
        /// visible defaults to false and wait to 0 when missing, and the other fields are plain
        /// strings. ReadFormat applies this only to a SecondaryProcessing child element.
        /// </summary>
        private static ISecondaryProcessing ReadSecondaryProcessing(XmlNode node) {
            ISecondaryProcessing result = new SecondaryProcessing();
            result.Comment  = GetAttribute(node, "comment");
            result.Visible  = GetAttribute(node, "visible", false);
            result.CmdLine  = GetAttribute(node, "cmdLine");
            result.WorkDir  = GetAttribute(node, "workDir");
            result.WaitTime = GetAttribute(node, "wait", (uint)0);
            return result;
        }

        #region reading

        /// <summary>
        /// Wraps all transports in one TransportConfigurationList element, writing each through the
        /// single-item overload of the same name.
        /// </summary>
        private void WriteTransport(Collection<TransportConfiguration> transportList, XmlNode root) {
            var allTransport = root.OwnerDocument.CreateElement("TransportConfigurationList");
            root.AppendChild(allTransport);

            foreach (var transport in transportList) {
                WriteTransport(transport, allTransport);
            }
        }

        /// <summary>
        /// Rebuilds the transport lookup: each TransportConfiguration child is read, added to the
        /// project and stored by Id. A duplicate Id makes Dictionary.Add throw after the item was
        /// already added to the project.
        /// </summary>
        private void ReadTransportConfiguations(XmlNodeList list, Project project) {
            // transport configurations
            this.configurations.Clear();
            foreach (XmlNode subNode in list) {
                if (subNode.Name != "TransportConfiguration") {
                    continue;
                }
                // Now read stuff
                TransportConfiguration tmp = this.ReadTransport(subNode);
                if (tmp == null) {
                                  continue;
                              }
                project.AddTransportConfiguration(tmp);
                this.configurations.Add(tmp.Id, tmp);
            }
        }

        /// <summary>
        /// Creates each DataLogger, adds it to the project and then links it to a conversion and a
        /// transport by id. Because this runs after ReadDataLogger, an id found here overrides any
        /// inline TransportConfiguration or Conversion child that ReadDataLogger already applied.
        /// </summary>
        private void ReadLogger(XmlNodeList list, Project project) {
            foreach (XmlNode subNode in list) {
                if (subNode.Name != "DataLogger") {
                    continue;
                }
                // Now read stuff
                IDataLogger tmp = this.ReadDataLogger(subNode);
                if (tmp == null) {
                    continue;
                }
                project.AddDataLogger(tmp);

                // An id missing from the dictionary keeps whatever conversion ReadDataLogger set
                // from an inline child.
                uint id = GetUnsignedAttribute(subNode, "conversion");
                if (this.conversions.ContainsKey(id)) {
                    tmp.Conversion = this.conversions[id];
                }
                // The same rule holds for the transport, resolved against the dictionary filled
                // before loggers are read.
                id = GetUnsignedAttribute(subNode, "transport");
                if (this.configurations.ContainsKey(id)) {
                    tmp.Transport = this.configurations[id];
                }
            }
        }

        /// <summary>
        /// Builds one logger: CreateLogger picks the class, then the common attributes are applied,
        /// followed by protection settings for secure devices, firmware, API level, configuration,
        /// inline transport or conversion children, and the Instrumentation and Licenses arrays.
        /// </summary>
        private IDataLogger ReadDataLogger(XmlNode logger) {
            var type = GetAttribute(logger, "type");
            IDataLogger tmp = CreateLogger(type);

            tmp.PhoneNumber = GetAttribute(logger, "phoneNumber");
            tmp.SerNo = GetAttribute(logger, "serNo");
            tmp.Vin = GetAttribute(logger, "vin");
            // Only loggers that implement ISecureDevice read protection. password and PLev are
            // read only when useProt is true, mirroring WriteLogger, which writes them only for
            // protected devices.
            var secure = tmp as ISecureDevice;
            if (secure != null) {
                secure.IsProtected = GetAttribute(logger, "useProt", false);
                if (secure.IsProtected) {
                    var password = GetAttribute(logger, "password");
                    var pass = new MappedString();
                    // When the mapped text is rejected, the device ends up with no password (null)
                    // rather than an empty one.
                    secure.DevicePassword = pass.SetMappedText(password) ? pass : null;
                    // A missing PLev defaults to 1 before the cast to eProtectionStrength.
                    secure.Strength = (eProtectionStrength) GetAttribute(logger, "PLev", 1);
                }
            }
            tmp.DeleteData = GetBooleanAttribute(logger, "deleteData");
            // An ArgumentException from reading the firmware attribute is swallowed, leaving
            // Firmware as the new logger had it.
            try {
                tmp.Firmware = GetVersionAttribute(logger, "firmware");
            }
            catch (ArgumentException) {}
            tmp.ApiLevel = GetSignedAttribute(logger, "apiLevel");
            
            // The configuration GUID is optional, as on the project root; a malformed value throws
            // FormatException.
            var guid = GetAttribute(logger, "configuration");
            if (!string.IsNullOrEmpty(guid)) {
                var conf = new RecordingConfiguration { Guid = new Guid(guid) };
                tmp.Configuration = conf;
            }

            // Inline TransportConfiguration and Conversion children are read here. WriteLogger
            // never emits them and writes ids instead, which ReadLogger resolves afterwards.
            foreach (XmlNode subNode in logger.ChildNodes) {
                if (subNode.Name == "TransportConfiguration") {
                    var transport = this.ReadTransport(subNode);
                    if (transport != null) {
                        tmp.Transport = transport;
                    }
                }
                else if (subNode.Name == "Conversion") {
                    var conversion = this.ReadConversion(subNode);
                    if (conversion != null) {
                        tmp.Conversion = conversion;
                    }
                }
            }

            // Both arrays are read unconditionally; WriteLogger writes them through AddArrayNode
            // only when they are non-null.
            tmp.Instrumentation = GetArrayNode(logger, "Instrumentation");
            tmp.Licenses = GetArrayNode(logger, "Licenses");

            return tmp;
        }

        /// <summary>
        /// Reads one conversion: the scheduling and cleanup values come from unsigned attributes,
        /// two optional URIs follow, then the storage and format children, and finally the DnvEnv
        /// and auto-split data through helper classes that read the same element.
        /// </summary>
        private Conversion ReadConversion(XmlNode node) {
            Conversion conversion = new Conversion {
                CleanAgeLimit           = GetUnsignedAttribute(node, "cleanAgeLimit"),
                CleanAgeLimitLog        = GetUnsignedAttribute(node, "cleanAgeLimitLog"),
                CleanDelay              = GetUnsignedAttribute(node, "cleanDelay"),
                CleanSchedule           = GetUnsignedAttribute(node, "cleanSchedule"),
                DownloadDelay           = GetUnsignedAttribute(node, "downloadDelay"),
                DownloadMaxRetries      = GetUnsignedAttribute(node, "downloadMaxRetries"),
                DownloadRetrySchedule   = GetUnsignedAttribute(node, "downloadRetrySchedule"),
                DownloadSchedule        = GetUnsignedAttribute(node, "downloadSchedule"),
                Comment                 = GetAttribute(node, "comment"),
                Id                      = GetUnsignedAttribute(node, "id"),
                Name                    = GetAttribute(node, "name"),
            };
            // A proxy that is not a valid URI becomes null instead of failing the load; a missing
            // or empty attribute leaves Proxy as constructed.
            var prox = GetAttribute(node, "proxy");
            if (!string.IsNullOrEmpty(prox)) {
                try {
                    conversion.Proxy = new Uri(prox);
                } catch (UriFormatException) {
                    conversion.Proxy = null;
                }
            }
            // The "conversion" attribute holds the converter URI and follows the same rule:
            // invalid becomes null, missing leaves the default.
            var convt = GetAttribute(node, "conversion");
            if (!string.IsNullOrEmpty(convt)) {
                try {
                    conversion.Converter = new Uri(convt);
                } catch (UriFormatException) {
                    conversion.Converter = null;
                }
            }

            // Children are recognized by name, so their order in the file does not matter; unknown
            // children are ignored.
            foreach (XmlNode subNode in node.ChildNodes) {
                switch (subNode.Name) {
                    case "Source":
                        conversion.Source = this.ReadDataStorage(subNode);
                        break;
                    case "Temporary":
                        conversion.Temporary = this.ReadDataStorage(subNode);
                        break;
                    case "Formats":
                        this.ReadTargets(subNode, conversion);
                        break;
                    case "DataUpload":
                        // WriteDataUpload puts a Storage element inside the DataUpload wrapper, so
                        // the wrapper's first child is parsed rather than the wrapper itself.
                        conversion.DataUpload = this.ReadDataStorage(subNode.ChildNodes[0]);
                        break;
                    case "Storage":
                        // A Storage element directly under Conversion is the default target, which
                        // WriteConversion writes through WriteDataStorage.
                        conversion.DefaultTarget = this.ReadDataStorage(subNode);
                        break;
                    default:
                        break;
                }
            }
            // These helpers read from the Conversion element itself, mirroring the matching write
            // calls at the end of WriteConversion.
            conversion.DnvEnv = XmlSerializeDnvEnvironment.ReadDnvEnvironment(node);
            // The auto-split data is filled into the existing ConversionAutoSplitData object
            // rather than replacing it.
            XmlSerializeAutoSplit.ReadAutoSplitData(node, conversion.ConversionAutoSplitData);
            return conversion;
        }

        /// <summary>
        /// Adds every Format child that ReadFormat recognizes. Unknown format types return null and
        /// are dropped.
        /// </summary>
        private void ReadTargets(XmlNode node, Conversion conversion) {
            foreach (XmlNode it in node.ChildNodes) {
                if (it.Name != "Format") { continue; }

                var format = this.ReadFormat(it);
                if (format != null) {
                    conversion.AddTarget(format);
                }
            }
        }

        /// <summary>
        /// Chooses the output class from the "type" attribute, which WriteFormats sets to the
        /// runtime class name. Type-specific attributes are read first, the comment pattern for
        /// channel or message outputs is added, and then the common attributes and the Storage,
        /// SecondaryProcessing and Segmentations children are applied.
        /// </summary>
        private IOutputFormat ReadFormat(XmlNode node) {
            IOutputFormat result = null;
            var type = GetAttribute(node, "type");

            if (type == "ChannelMdfOutput") {
                result = XmlProjectStorage.ReadChannelMdfFormat(node);
                XmlProjectStorage.ReadChannelOutput(node, result as AbstractChannelOutput);
            } else if (type == "ChannelTextOutput") {
                result = XmlProjectStorage.ReadChannelTextFormat(node);
                XmlProjectStorage.ReadChannelOutput(node, result as AbstractChannelOutput);
            } else if (type == "MessageTextOutput") {
                result = XmlProjectStorage.ReadMessageTextFormat(node);
                // The three message output types share the interfaceComment attribute written by
                // WriteMessageOutput.
                AbstractMessageOutput msgOutput = result as AbstractMessageOutput;
                if (msgOutput != null) {
                    msgOutput.InterfaceCommentPattern = GetAttribute(node, "interfaceComment");
                }
            } else if (type == "MessagePeakOutput") {
                result = XmlProjectStorage.ReadMessagePeakFormat(node);
                AbstractMessageOutput msgOutput = result as AbstractMessageOutput;
                if (msgOutput != null) {
                    msgOutput.InterfaceCommentPattern = GetAttribute(node, "interfaceComment");
                }
            } else if (type == "MessageMdf4Output") {
                result = XmlProjectStorage.ReadMessageMdf4Format(node);
                AbstractMessageOutput msgOutput = result as AbstractMessageOutput;
                if (msgOutput != null) {
                    msgOutput.InterfaceCommentPattern = GetAttribute(node, "interfaceComment");
                }
            } else if (type == "ProgramConfigOutput") {
                result = XmlProjectStorage.ReadProgramConfigFormat(node);
            } else if (type == "LoggingAscOutput") {
                result = XmlProjectStorage.ReadLoggingAscOutput(node);
            } else if (type == "LoggingCsvOutput") {
                result = XmlProjectStorage.ReadLoggingCsvOutput(node);
            } else if (type == "LoggingMdfOutput") {
                result = XmlProjectStorage.ReadLoggingMdfOutput(node);
            } else if (type == "BlockReadOutput") {
                result = XmlProjectStorage.ReadBlockRead(node);
            }

            // Common attributes are read only for a recognized type; an unknown type returns null
            // and ReadTargets skips it.
            if (result != null) {
                result.FilePattern = GetAttribute(node, "filePattern");
                result.LogEvents = GetBooleanAttribute(node, "logEvents");
                result.ExtendedLogEvents = GetBooleanAttribute(node, "extLogEvents");
                // This is the counterpart of the TimeZone.ToSerializedString value that
                // WriteFormats stores.
                result.TimeZone = GetTimeZoneAttribute(node, "timeZone");
                result.GroupNamePattern = GetAttribute(node, "groupName");
                result.Comment = GetAttribute(node, "comment");
                result.FileCommentPattern = GetAttribute(node, "fileComment");
                
                // If several Storage elements are present, the last one read becomes the Target.
                foreach (XmlNode subNode in node.ChildNodes) {
                    if (subNode.Name == "Storage") {
                        result.Target = this.ReadDataStorage(subNode);
                    } else if (subNode.Name == "SecondaryProcessing") {
                        result.SecondaryProcessing = ReadSecondaryProcessing(subNode);
                    } else if (subNode.Name == "Segmentations") {
                        ReadSegmentations(subNode, result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a storage from the "uri" attribute through StorageFactory, then applies
        /// type-specific settings chosen by the "type" attribute, and finally the comment and name.
        /// The concrete class comes from the factory; the type string only decides which extra
        /// attributes are read, and each block guards its cast.
        /// </summary>
        private IDataStorage ReadDataStorage(XmlNode node) {
            IDataStorage result;
            var type = GetAttribute(node, "type");
            var uri = GetAttribute(node, "uri");
            if (Uri.IsWellFormedUriString(uri, UriKind.Relative)) {
                uri = CalculateSourcePath(Location.LocalPath, uri);
            }
            result = StorageFactory<IDataStorage>.GetStorage(uri);

            // Generic server settings apply to the FTP, FTPS, SFTP, HTTP and HTTPS storage types,
            // and SetStorageServer writes them for the same types.
            if (type == typeof(FtpServer).Name || type == typeof(FtpsServer).Name ||
                type == typeof(SftpStorage).Name || type == typeof(HttpServer).Name || type == typeof(HttpsServer).Name) {
                var tmp = result as IStorageServer;
                if (tmp != null) {
                    IPAddress address;
                    // An address that does not parse leaves Address as the factory set it.
                    if (IPAddress.TryParse(GetAttribute(node, "address"), out address)) {
                        tmp.Address = address;
                    }
                    tmp.DynamicResolve = GetBooleanAttribute(node, "dynamic");
                    tmp.IsEncrypted = GetBooleanAttribute(node, "isEncrypted");
                    string pw = GetAttribute(node, "password");
                    // If SetMappedText rejects the stored text, the raw string is kept through the
                    // explicit MappedString conversion instead.
                    if (!tmp.Password.SetMappedText(pw)) {
                        tmp.Password = (MappedString)pw;
                    }
                    tmp.Port = GetUnsignedAttribute(node, "port");
                    tmp.SessionLimit = GetUnsignedAttribute(node, "sessionLimit");
                    tmp.UserName = GetAttribute(node, "user");
                    tmp.Timeout = GetUnsignedAttribute(node, "timeout");
                    // FTPS storages add TLS, verification, credential type and root certificate
                    // settings on top of the generic server fields.
                    var secure = tmp as FtpsServer;
                    if (secure != null) {
                        secure.ExplicitTLS = GetBooleanAttribute(node, "etls");
                        secure.VerifyServerCert = GetBooleanAttribute(node, "vscrt");
                        // VerifyServerUri can only be true while VerifyServerCert is also true,
                        // whatever the file says.
                        secure.VerifyServerUri = GetBooleanAttribute(node, "vsuri") && secure.VerifyServerCert;
                        // A missing cred reads as -1, and any value outside 0 to 3 becomes 1. For
                        // example, a missing attribute or cred="5" both give 1, which is also what
                        // files get when the writer omits cred.
                        int credType = GetAttribute(node, "cred", -1);
                        if (credType < 0 || credType > 3) {
                            credType = 1;
                        }
                        secure.CredType = (eCredTypes)credType;
                        byte[] rootCertificate = null;
                        string rootCertificateInfo = String.Empty;
                        // A root certificate is read only when certificate verification is on and
                        // CredType is at most USERPASS, which mirrors the conditions under which
                        // SetStorageServer writes the RootCertificate element.
                        if (secure.VerifyServerCert && secure.CredType <= eCredTypes.USERPASS) {
                            try {
                                foreach (XmlNode childNode in node.ChildNodes) {
                                    if (childNode.Name == "RootCertificate") {
                                        rootCertificateInfo = GetAttribute(childNode, "info", String.Empty);
                                        // FromBase64String ignores whitespace, so the line breaks
                                        // inserted by the writer are accepted. Invalid text throws
                                        // and is handled by the catch below.
                                        rootCertificate = Convert.FromBase64String(childNode.InnerText);
                                        // Only the first RootCertificate element is used, and an
                                        // empty one clears both the certificate and its info.
                                        if ((rootCertificate == null) || (rootCertificate.Length <= 0)) {
                                            rootCertificate = null;
                                            rootCertificateInfo = String.Empty;
                                            break;
                                        }
                                        else {
                                            break;
                                        }
                                    }
                                }
                            }
                            catch {
                                // Any failure while reading the certificate, such as bad Base64,
                                // leaves the server with no certificate and empty info instead of
                                // failing the load.
                                rootCertificate = null;
                                rootCertificateInfo = String.Empty;
                            }
                        }
                        // Both values are assigned even when no certificate was read, so an FTPS
                        // server always ends with null and an empty info in that case.
                        secure.RootCertificate = rootCertificate;
                        secure.RootCertificateInfo = rootCertificateInfo;
                    }
                }
            }
            
            // MedapServer uses its own short attribute names, written by SetDataStorage rather
            // than SetStorageServer.
            if (type == typeof(MedapServer).Name) {
                MedapServer tmp = result as MedapServer;
                if (tmp != null) {
                    tmp.Host = GetAttribute(node, "host");
                    tmp.Port = GetUnsignedAttribute(node, "port");
                    tmp.BasePath = GetAttribute(node, "path");
                    tmp.SessionLimit = GetUnsignedAttribute(node, "slim");
                    tmp.Timeout = GetUnsignedAttribute(node, "to");
                    tmp.CheckRootCA = GetBooleanAttribute(node, "crca");
                    tmp.CheckCert = GetBooleanAttribute(node, "ccer");
                    tmp.CheckLogin = GetBooleanAttribute(node, "clog");
                    // When root CA checking is on, RootCA is reset to null, since the file carries
                    // no root CA data for it.
                    if (tmp.CheckRootCA) {
                        tmp.RootCA = null;
                    }

                    // Likewise, enabling certificate checking clears the client certificate, key
                    // and key password, none of which are stored in the file.
                    if (tmp.CheckCert) {
                        tmp.ClientCert = null;
                        tmp.ClientKey = null;
                        tmp.ClientKeyPass = null;
                    }

                    // Login credentials are read only when clog is true, matching the writer,
                    // which writes un and pw only in that case. SetMappedText's result is not
                    // checked here.
                    if (tmp.CheckLogin) {
                        tmp.LiUsername.SetMappedText(GetAttribute(node, "un"));
                        tmp.LiPassword.SetMappedText(GetAttribute(node, "pw"));
                    }

                    // The auxiliary host, port and path are read only when asrv is set, as the
                    // writer does.
                    tmp.HasAuxServer = GetBooleanAttribute(node, "asrv");
                    if (tmp.HasAuxServer) {
                        tmp.AuxHost = GetAttribute(node, "ahost");
                        tmp.AuxPort = GetUnsignedAttribute(node, "aport");
                        tmp.AuxBasePath = GetAttribute(node, "apath");
                    }

                }
            }

            if (type == typeof(AzureBlobServer).Name) {
                AzureBlobServer tmp = result as AzureBlobServer;
                if (tmp != null) {
                    tmp.Container = GetAttribute(node, "cont");
                    tmp.Api = GetAttribute(node, "api");
                    tmp.BasePath = GetAttribute(node, "path");
                    tmp.UserName = GetAttribute(node, "acc");
                    // The sastok value is loaded into the Password field through SetMappedText,
                    // mirroring the writer.
                    String pw = GetAttribute(node, "sastok");
                    tmp.Password.SetMappedText(pw);
                }
            }

            // Comment and name apply to every storage the factory produced, including plain
            // non-server ones.
            if (result != null) {
                result.Comment = GetAttribute(node, "comment");
                result.Name = GetAttribute(node, "name");
            }
            return result;
        }

        /// <summary>
        /// Reads one transport configuration. The SSL subclass is chosen only when "type" equals
        /// its class name; any other value gives a plain TransportConfiguration. Children provide
        /// the target storage, hardware interface, MQTT broker and, for SSL, the negotiation
        /// server; timing values follow, several read only when their enabling value is nonzero.
        /// </summary>
        private TransportConfiguration ReadTransport(XmlNode node) {
            TransportConfiguration result;
            if (GetAttribute(node, "type") == typeof(SslTransportConfiguration).Name) {
                result = new SslTransportConfiguration();
            } else {
                result = new TransportConfiguration();
            }

            foreach (XmlNode subNode in node.ChildNodes) {
                if (subNode.Name == "Storage") {
                    // ReadTargets gets the TransportConfiguration element and keeps the first
                    // Storage child whose storage is an IStorageServer.
                    this.ReadTargets(node, result);
                } else if (subNode.Name == "HardwareInterface") {
                    IInterface tmp = ReadInterface(subNode);
                    if (tmp != null) {
                        result.HardwareInterface = tmp;
                    }
                } else if (subNode.Name == "Mqtt") {
                    // If Mqtt appears more than once, the last one read is kept.
                    result.MqttBrokerInfo = ReadMqttServer(subNode);
                } else if (subNode.Name == "Negotiation") {
                    var sslConfig = result as SslTransportConfiguration;
                    if (sslConfig != null) {
                        // Negotiation holds storage attributes directly, with no Storage wrapper,
                        // as written by WriteTransport. A storage that is not an IStorageServer
                        // becomes null through the "as" cast.
                        sslConfig.Negotiation = this.ReadDataStorage(subNode) as IStorageServer;
                    }
                }
            }

            // Each duration is read only when the value that enables it is nonzero, otherwise it
            // keeps the default of the new object. For example, klemme15End="0" with
            // durationEnd="30" leaves DurationEnd unset, although the writer always stores both.
            result.Klemme15End = GetUnsignedAttribute(node, "klemme15End");
            if (result.Klemme15End != 0) {
                result.DurationEnd = GetUnsignedAttribute(node, "durationEnd");
            }

            result.ContinueEnd = GetBooleanAttribute(node, "continueEnd");
            result.Period      = GetUnsignedAttribute(node, "period");
            if (result.Period != 0) {
                result.DurationPeriod = GetUnsignedAttribute(node, "durationPeriod");
            }

            result.StartUpTime    = GetUnsignedAttribute(node, "startupTime");
            if (result.StartUpTime != 0) {
                result.DurationStartUp = GetUnsignedAttribute(node, "durationStartup");
            }

            // The fast retry time likewise depends on a nonzero fast retry count.
            result.FastRetryCount = GetUnsignedAttribute(node, "fastRetryCount");
            if (result.FastRetryCount != 0) {
                result.FastRetryTime = GetUnsignedAttribute(node, "fastRetryTime");
            }

            var tempVal = GetUnsignedAttribute(node, "fileSize");
            // A fileSize of 0 leaves FileSize at the constructor default instead of setting it to
            // zero.
            if (tempVal != 0) {
                result.FileSize = tempVal;
            }

            // WriteTransport emits fcpr only when CompressionType is above 0.
            result.CompressionType = GetUnsignedAttribute(node, "fcpr");

            // The slow retry time is read only for a nonzero slow retry count.
            result.SlowRetryCount = GetUnsignedAttribute(node, "slowRetryCount");
            if (result.SlowRetryCount != 0) {
                result.SlowRetryTime = GetUnsignedAttribute(node, "slowRetryTime");
            }

            result.Comment = GetAttribute(node, "comment");
            result.Id = GetUnsignedAttribute(node, "id");
            result.Name = GetAttribute(node, "name");
            result.GroupFilled = GetBooleanAttribute(node, "group");
            result.NetAvailable = GetBooleanAttribute(node, "net");
            // A FormatException from a malformed guid is swallowed and Uuid keeps its constructed
            // value. WriteTransport assigns a new GUID whenever Uuid is empty, so saved files
            // always carry one.
            try {
                result.Uuid = new Guid(GetAttribute(node, "guid"));
            }
            catch (FormatException) { }

            return result;
        }

        /// <summary>
        /// Builds the broker with defaults of an empty host, port 0, a permanent connection and a
        /// heartbeat of 120. Protocol is always set to 0 here; the "proto" attribute written by
        /// WriteMqttServer is not read. Login, Certs and Scfg children then add credentials, the
        /// certificate flag and the status topic and period.
        /// </summary>
        private MqttBroker ReadMqttServer(XmlNode node) {
            var broker = new MqttBroker {
                                            Host = GetAttribute(node, "host", string.Empty),
                                            Port = GetAttribute(node, "port", 0),
                                            PermanentConn = GetAttribute(node, "perm", true),
                                            Protocol = 0,
                                            HBeat = GetAttribute(node, "hbeat", 120u)
                                        };

            // The credential type is built up from these two flags after all children have been
            // scanned.
            bool creds = false, certs = false;
            foreach (XmlNode credNode in node.ChildNodes) {
                if (credNode.Name == "Login") {
                    broker.Username = GetAttribute(credNode, "user", String.Empty);
                    // Each Login element gets a fresh MappedString, so only the last Login's
                    // password is kept.
                    broker.Password = new MappedString();
                    broker.Password.SetMappedText(GetAttribute(credNode, "pass", String.Empty));
                    creds = true;
                }
                if (credNode.Name == "Certs") {
                    certs = GetAttribute(credNode, "dct", false);
                }
                if (credNode.Name == "Scfg") {
                    broker.StatusTopic = GetAttribute(credNode, "tp", String.Empty);
                    // The status period defaults to 60 when the pr attribute is missing.
                    broker.StatusPeriod = GetAttribute(credNode, "pr", 60u);
                }
            }

            // The flags combine bitwise. For example, Login present plus Certs with dct="true"
            // gives 1 | 2 = 3, and neither gives 0.
            broker.CredType = (eCredTypes)((creds ? 1 : 0) | (certs ? 2: 0));


            return broker;
        }

        /// <summary>
        /// Stops at the first Storage child that yields an IStorageServer. Storages that are not
        /// servers are skipped and the search continues.
        /// </summary>
        private void ReadTargets(XmlNode node, TransportConfiguration transport) {
            foreach (XmlNode subNode in node.ChildNodes) {
                if (subNode.Name == "Storage") {
                    var store = this.ReadDataStorage(subNode) as IStorageServer;
                    if (store != null) {
                        transport.Target = store;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the conversion lookup, then reads each Conversion child, adds it to the project
        /// and stores it by Id. A duplicate Id throws from Dictionary.Add after the project already
        /// holds the item.
        /// </summary>
        private void ReadConversions(XmlNodeList list, Project project) {
            this.conversions.Clear();

            foreach (XmlNode subNode in list) {
                if (subNode.Name != "Conversion") {
                    continue;
                }
                // Now read stuff
                Conversion tmp = this.ReadConversion(subNode);
                if (tmp == null) {
                    continue;
                }
                project.AddDataConversion(tmp);
                this.conversions.Add(tmp.Id, tmp);
            }
        }

        #endregion reading

        #region writing

        /// <summary>
        /// All conversions go under one DataConversions element, which Load finds by name.
        /// </summary>
        private void WriteConversions(Collection<Conversion> conversions, XmlNode root) {
            var allConversions = root.OwnerDocument.CreateElement("DataConversions");
            root.AppendChild(allConversions);

            foreach (var conversion in conversions) {
                this.WriteConversion(conversion, allConversions);
            }
        }

        /// <summary>
        /// Writes one Conversion element: the scheduling attributes, the optional proxy and
        /// converter URIs, then the storage children and formats, and finally the DnvEnv and
        /// auto-split data. ReadConversion picks children by name, so their order here only affects
        /// the file layout.
        /// </summary>
        private void WriteConversion(Conversion conversion, XmlNode root) {
            var tmp = root.OwnerDocument.CreateElement("Conversion");
            root.AppendChild(tmp);
            AddAttribute(tmp, "cleanAgeLimit", conversion.CleanAgeLimit);
            AddAttribute(tmp, "cleanAgeLimitLog", conversion.CleanAgeLimitLog);
            AddAttribute(tmp, "cleanDelay", conversion.CleanDelay);
            AddAttribute(tmp, "cleanSchedule", conversion.CleanSchedule);
            AddAttribute(tmp, "downloadDelay", conversion.DownloadDelay);
            AddAttribute(tmp, "downloadMaxRetries", conversion.DownloadMaxRetries);
            AddAttribute(tmp, "downloadRetrySchedule", conversion.DownloadRetrySchedule);
            AddAttribute(tmp, "downloadSchedule", conversion.DownloadSchedule);
            // The proxy is omitted when null, and ReadConversion then leaves Proxy unset.
            if (conversion.Proxy != null) {
                AddAttribute(tmp,"proxy", conversion.Proxy.ToString());
            }
            AddAttribute(tmp,"id", conversion.Id);

            AddAttribute(tmp,"comment", conversion.Comment);
            AddAttribute(tmp,"name", conversion.Name);
            if (conversion.Converter != null) {
                AddAttribute(tmp,"conversion", conversion.Converter.ToString());
            }
            
            // The DataUpload storage is wrapped in its own element, which ReadConversion unwraps
            // by reading the wrapper's first child.
            if (conversion.DataUpload != null) {
                this.WriteDataUpload(conversion.DataUpload, tmp);
            }

            // Source carries the storage attributes directly, plus server attributes and the type
            // when the source is an IStorageServer.
            if (conversion.Source != null) {
                this.WriteSource(conversion.Source, tmp);
            }
            // Temporary is written without server attributes or a type, so when reading,
            // ReadDataStorage applies only comment and name after the factory.
            if (conversion.Temporary != null) {
                this.WriteTemporary(conversion.Temporary, tmp);
            }
            // The default target becomes a Storage element directly under Conversion.
            if (conversion.DefaultTarget != null) {
                this.WriteDataStorage(conversion.DefaultTarget, tmp);
            }
            if (conversion.Targets != null) {
                this.WriteFormats(conversion.Targets, tmp);
            }
            // These helpers write onto the Conversion element itself, where ReadConversion's
            // helper calls look for the data.
            XmlSerializeDnvEnvironment.WriteDnvEnvironment(tmp, conversion.DnvEnv);
            XmlSerializeAutoSplit.WriteAutoSplitData(tmp, conversion.ConversionAutoSplitData);
        }

        /// <summary>
        /// Creates the DataUpload wrapper and nests a Storage element inside it.
        /// </summary>
        private void WriteDataUpload(IDataStorage dataUpload, XmlNode root) {
            var store = root.OwnerDocument.CreateElement("DataUpload");
            root.AppendChild(store);
            this.WriteDataStorage(dataUpload, store);
        }

        /// <summary>
        /// Wraps every output format in a Formats element, one Format child each.
        /// </summary>
        private void WriteFormats(Collection<IOutputFormat> formats, XmlNode root) {
            var targets = root.OwnerDocument.CreateElement("Formats");
            root.AppendChild(targets);
            foreach (var format in formats) {
                this.WriteFormats(format, targets);
            }
        }

        /// <summary>
        /// Writes the common format attributes, including "type" set to the runtime class name that
        /// ReadFormat dispatches on. It then calls the one writer matching the concrete type, and
        /// finally adds Storage, SecondaryProcessing and Segmentations children.
        /// </summary>
        private void WriteFormats(IOutputFormat format, XmlNode root) {
            XmlElement tmp = root.OwnerDocument.CreateElement("Format");
            root.AppendChild(tmp);
            AddAttribute(tmp, "filePattern", format.FilePattern);
            AddAttribute(tmp,"fileComment", format.FileCommentPattern);
            AddAttribute(tmp,"type", format.GetType().Name);
            AddAttribute(tmp,"logEvents", format.LogEvents);
            AddAttribute(tmp,"extLogEvents", format.ExtendedLogEvents);
            // TimeZone is used without a null check, so every format written needs a time zone.
            AddAttribute(tmp,"timeZone", format.TimeZone.ToSerializedString());
            AddAttribute(tmp,"groupName", format.GroupNamePattern);
            AddAttribute(tmp,"comment", format.Comment);
            var channelText = format as ChannelTextOutput;
            if (channelText != null) {
                WriteChannelTextFormat(channelText, tmp);
            }
            else {
                var channelMdf = format as ChannelMdfOutput;
                if (channelMdf != null) {
                    this.WriteChannelMdfOutput(channelMdf, tmp);
                } else {
                    var messageMdf = format as MessageMdf4Output;
                    if (messageMdf != null) {
                        this.WriteMessageMdf4Output(messageMdf, tmp);
                    }
                    else {
                        var messageText = format as MessageTextOutput;
                        if (messageText != null) {
                            this.WriteMessageTextOutput(messageText, tmp);
                        } else {
                            var messagePeak = format as MessagePeakOutput;
                            if (messagePeak != null) {
                                this.WriteMessagePeakOutput(messagePeak, tmp);
                            }
                            else {
                                var prgCfg = format as ProgramConfigOutput;
                                if (prgCfg != null) {
                                    this.WriteProgramConfigOutput(prgCfg, tmp);
                                }
                                else {
                                    var logAsc = format as LoggingAscOutput;
                                    if (logAsc != null) {
                                        this.WriteLoggingAscOutput(logAsc, tmp);
                                    }
                                    else {
                                        var logCsv = format as LoggingCsvOutput;
                                        if (logCsv != null) {
                                            this.WriteLoggingCsvOutput(logCsv, tmp);
                                        }
                                        else {
                                            var logMdf = format as LoggingMdfOutput;
                                            if (logMdf != null) {
                                                this.WriteLoggingMdfOutput(logMdf, tmp);
                                            }
                                            else {
                                                var blockRead = format as BlockReadOutput;
                                                if (blockRead != null) {
                                                    this.WriteBlockReadOutput(blockRead, tmp);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Target is optional, and ReadFormat assigns it from a Storage child only when one is
            // present.
            if (format.Target != null) {
                this.WriteDataStorage(format.Target, tmp);
            }
            if (format.SecondaryProcessing != null) {
                this.WriteSecondaryProcessing(format.SecondaryProcessing, tmp);
            }
            // The Segmentations element is written even when the collection is empty;
            // ReadSegmentations then finds no Segmentation children.
            this.WriteSegementations(format.Segmentations, tmp);

        }

        /// <summary>
        /// Writes the block-read attributes that ReadBlockRead reads back.
        /// </summary>
        private void WriteBlockReadOutput(BlockReadOutput output, XmlElement node) {
            AddAttribute(node, "description", output.Description);
            AddAttribute(node, "module", output.ModuleName);
            AddAttribute(node, "revision", output.Revision);
            AddAttribute(node, "version", output.Version);
            AddAttribute(node, "incomplete", output.SaveIncomplete);
        }

        /// <summary>
        /// The locale is written in the same layout as in WriteChannelTextFormat, so ExtractLocale
        /// reads both alike.
        /// </summary>
        private void WriteLoggingCsvOutput(LoggingCsvOutput output, XmlElement node) {
            AddAttribute(node, "columnSeparator", output.ColumnSeparator);
            WriteLocale(output.Locale, node);
        }

        /// <summary>
        /// Stores the culture name, for example "de-DE", then the NumberFormatInfo serialized by
        /// XmlSerializer as a child element, and the short date and time patterns. A null culture
        /// writes nothing, and ExtractLocale then returns CurrentCulture.
        /// </summary>
        private void WriteLocale(CultureInfo info, XmlElement node) {
            if (info != null) {
                AddAttribute(node, "locale", info.ToString());
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(NumberFormatInfo));
                StringWriter textWriter = new StringWriter(CultureInfo.InvariantCulture);
                xmlSerializer.Serialize(textWriter, info.NumberFormat);

                // The serialized text is parsed into a separate XmlDocument. Nodes of another
                // document cannot be appended directly, so AppendNodeTree copies them into this
                // document.
                XmlDocument resultXml = new XmlDocument();
                resultXml.Load(new StringReader(textWriter.ToString()));
                this.AppendNodeTree(node, resultXml.DocumentElement);

                textWriter.Close();
                textWriter.Dispose();

                AddAttribute(node, "date", info.DateTimeFormat.ShortDatePattern);
                // The short time pattern is stored under "timeBase", the attribute ExtractLocale
                // reads for it.
                AddAttribute(node, "timeBase", info.DateTimeFormat.ShortTimePattern);
            }
        }

        private void WriteLoggingMdfOutput(LoggingMdfOutput output, XmlElement node) {
            AddAttribute(node, "author", output.Author);
            AddAttribute(node, "department", output.Department);
            AddAttribute(node, "project", output.Project);
            AddAttribute(node, "subject", output.Subject);
            // ver and cmpr are written only from version 400 up. For example, 410 stores both,
            // while 320 stores neither and reads back as the default 320 with compression 0.
            if (output.MdfVersion >= 400) {
                AddAttribute(node, "ver", output.MdfVersion);
                AddAttribute(node, "cmpr", output.Compression);
            }
        }

        /// <summary>
        /// Writes only the two flags that ReadLoggingAscOutput reads.
        /// </summary>
        private void WriteLoggingAscOutput(LoggingAscOutput output, XmlElement node) {
            AddAttribute(node, "absoluteTime", output.AbsoluteTime);
            AddAttribute(node, "decimal", output.DecimalOutput);
        }

        /// <summary>
        /// Writes the three flags that ReadProgramConfigOutput reads.
        /// </summary>
        private void WriteProgramConfigOutput(ProgramConfigOutput config, XmlElement node) {
            AddAttribute(node, "measurement", config.Measurement);
            AddAttribute(node, "transport", config.Transport);
            AddAttribute(node, "compressed", config.Compressed);
        }

        /// <summary>
        /// Unlike the other MDF writers, this one always writes ver and cmpr, matching the 410
        /// default on read.
        /// </summary>
        private void WriteMessageMdf4Output(MessageMdf4Output mdf4, XmlElement node) {
            WriteMessageOutput(mdf4, node);
            AddAttribute(node, "author", mdf4.Author);
            AddAttribute(node, "department", mdf4.Department);
            AddAttribute(node, "project", mdf4.Project);
            AddAttribute(node,"subject", mdf4.Subject);
            AddAttribute(node, "ver", mdf4.MdfVersion);
            AddAttribute(node, "cmpr", mdf4.Compression);
        }

        /// <summary>
        /// The message writers start with the shared interfaceComment before their own flags.
        /// </summary>
        private void WriteMessageTextOutput(MessageTextOutput text, XmlElement node) {
            WriteMessageOutput(text, node);
            AddAttribute(node, "absoluteTime", text.AbsoluteTime);
            AddAttribute(node, "decimal", text.DecimalOutput);
            AddAttribute(node, "noLongMsg", text.NoLongMessages);
            AddAttribute(node, "noJ1939Form", text.NoJ1939Format);
        }

        /// <summary>
        /// Peak output shares only the two message flags with the text output.
        /// </summary>
        private void WriteMessagePeakOutput(MessagePeakOutput text, XmlElement node) {
            WriteMessageOutput(text, node);
            AddAttribute(node, "noLongMsg", text.NoLongMessages);
            AddAttribute(node, "noJ1939Form", text.NoJ1939Format);
        }

        /// <summary>
        /// Counterpart of the interfaceComment read that ReadFormat does for all three message
        /// outputs.
        /// </summary>
        private void WriteMessageOutput(AbstractMessageOutput message, XmlElement node) {
            AddAttribute(node, "interfaceComment", message.InterfaceCommentPattern);
        }

        /// <summary>
        /// Channel MDF writes the channel comment, its descriptive fields and mdfGroup; ver and
        /// cmpr are written only from version 400 up.
        /// </summary>
        private void WriteChannelMdfOutput(ChannelMdfOutput mdf, XmlElement node) {
            this.WriteBaseChannelFormat(mdf, node);
            AddAttribute(node,"author", mdf.Author);
            AddAttribute(node,"department", mdf.Department);
            AddAttribute(node,"project", mdf.Project);
            AddAttribute(node,"subject", mdf.Subject);
            AddAttribute(node, "mdfGroup", mdf.MdfGroupComment);
            if (mdf.MdfVersion >= 400) {
                AddAttribute(node, "ver", mdf.MdfVersion);
                AddAttribute(node, "cmpr", mdf.Compression);
            }
        }

        /// <summary>
        /// Performs the same locale encoding as WriteLocale inline, followed by the text-specific
        /// flags and strings.
        /// </summary>
        private void WriteChannelTextFormat(ChannelTextOutput text, XmlElement node) {
            this.WriteBaseChannelFormat(text, node);
            AddAttribute(node, "channelData", text.ChannelData);
            AddAttribute(node, "columnSeparator", text.ColumnSeparator);
            AddAttribute(node, "errorValue", text.ErrorValue);
            if (text.Locale != null) {
                AddAttribute(node, "locale", text.Locale.ToString());
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(NumberFormatInfo));
                StringWriter textWriter = new StringWriter(CultureInfo.InvariantCulture);
                xmlSerializer.Serialize(textWriter, text.Locale.NumberFormat);

                XmlDocument resultXml = new XmlDocument();
                resultXml.Load(new StringReader(textWriter.ToString()));
                this.AppendNodeTree(node, resultXml.DocumentElement);

                textWriter.Close();
                textWriter.Dispose();

                AddAttribute(node, "date", text.Locale.DateTimeFormat.ShortDatePattern);
                AddAttribute(node, "timeBase", text.Locale.DateTimeFormat.ShortTimePattern);
            }
            AddAttribute(node, "replace", text.ReplaceMissings);
        }

        /// <summary>
        /// Shared by both channel output writers; ReadChannelOutput reads it back.
        /// </summary>
        private void WriteBaseChannelFormat(AbstractChannelOutput channel, XmlElement node) {
            AddAttribute(node, "channelComment", channel.ChannelCommentPattern);
        }

        /// <summary>
        /// Recursively copies a node tree from another document under root. A text node sets the
        /// parent's InnerText, which replaces any existing children of the parent; an element is
        /// recreated with its attributes, and its children are copied in turn.
        /// </summary>
        private void AppendNodeTree(XmlNode root, XmlNode tree) {
            var txtNode = tree as XmlText;
            if (txtNode != null) {
                root.InnerText = tree.Value;
                return;
            }

            var child = root.OwnerDocument.CreateElement(tree.Name);
            root.AppendChild(child);
            // Attributes are copied by name and value only, through this document's
            // CreateAttribute.
            foreach (XmlAttribute attribute in tree.Attributes) {
                var att = root.OwnerDocument.CreateAttribute(attribute.Name);
                att.Value = attribute.Value;
                child.Attributes.Append(att);
            }
            foreach (XmlNode subNode in tree.ChildNodes) {
                this.AppendNodeTree(child, subNode);
            }
        }

        /// <summary>
        /// Writes every segmentation of a format under one Segmentations element.
        /// </summary>
        private void WriteSegementations(Collection<ISegmentation> segmentations, XmlNode root) {
            XmlNode allLogger = root.OwnerDocument.CreateElement("Segmentations");
            root.AppendChild(allLogger);

            foreach (var sgm in segmentations) {
                this.WriteSegmentation(sgm, allLogger);
            }
        }

        /// <summary>
        /// Writes the type, name, comment and id for every segmentation, then at most one subtype
        /// overload. The casts pick the overload at compile time, so there is no recursion. Power,
        /// recording and trigger segmentations match none of the casts and keep only the common
        /// attributes.
        /// </summary>
        private void WriteSegmentation(ISegmentation segmentation, XmlNode root) {
            var sgm = root.OwnerDocument.CreateElement("Segmentation");
            root.AppendChild(sgm);

            AddAttribute(sgm,"type", segmentation.GetType().Name);
            AddAttribute(sgm, "name", segmentation.Name);
            AddAttribute(sgm, "comment", segmentation.Comment);
            AddAttribute(sgm, "id", segmentation.Id);

            var rbs = segmentation as RebootSegmentation;
            if (rbs != null) {
                this.WriteSegmentation(rbs, sgm);
                return;
            }
            var tbs = segmentation as TimeBasedSegmentation;
            if (tbs != null) {
                this.WriteSegmentation(tbs, sgm);
                return;
            }
            var fgs = segmentation as FrequentSegmentation;
            if (fgs != null) {
                this.WriteSegmentation(fgs, sgm);
                return;
            }
        }

        /// <summary>
        /// TimeBase is stored as its unsigned value and StartTime as ticks, which
        /// ReadTimeBasedSegmentation turns back with new DateTime(ticks); the DateTimeKind is not
        /// stored.
        /// </summary>
        private void WriteSegmentation(TimeBasedSegmentation segmentation, XmlNode node) {
            AddAttribute(node, "timeBase", (uint)segmentation.TimeBaseValue);
            AddAttribute(node,"startTime", segmentation.StartTime.Ticks);
        }

        /// <summary>
        /// Writes gapTime, read back by ReadRebootSegmentation.
        /// </summary>
        private void WriteSegmentation(RebootSegmentation segmentation, XmlNode node) {
            AddAttribute(node,"gapTime", segmentation.GapTime);
        }

        /// <summary>
        /// SegPerHour is stored under segCnt, the name ReadFrequentSegmentation reads.
        /// </summary>
        private void WriteSegmentation(FrequentSegmentation segmentation, XmlNode node) {
            AddAttribute(node, "segCnt", segmentation.SegPerHour);
        }

        /// <summary>
        /// Server attributes, including "type", are added only for IStorageServer instances. A
        /// plain storage is saved with no type, and ReadDataStorage then relies on the uri alone.
        /// </summary>
        private void WriteDataStorage(IDataStorage storage, XmlNode root) {
            XmlNode allLogger = root.OwnerDocument.CreateElement("Storage");
            root.AppendChild(allLogger);

            this.SetDataStorage(storage, allLogger);
            if (storage is IStorageServer) {
                this.SetStorageServer(storage as IStorageServer, allLogger);
            }
        }

        /// <summary>
        /// Writes the attributes every storage carries, plus the MedapServer and AzureBlobServer
        /// specific attributes, which use their own short names here instead of going through
        /// SetStorageServer.
        /// </summary>
        private void SetDataStorage(IDataStorage storage, XmlNode node) {
            AddAttribute(node, "comment", storage.Comment);
            AddAttribute(node, "name", storage.Name);
            AddAttribute(node,"uri", (storage is AzureBlobServer) ? "azure://azure/" : storage.Location.ToString());
            var medap = storage as MedapServer;
            if (medap != null) {
                AddAttribute(node, "host", medap.Host);
                AddAttribute(node, "port", medap.Port);
                AddAttribute(node, "path", medap.BasePath);
                AddAttribute(node, "slim", medap.SessionLimit);
                AddAttribute(node, "to", medap.Timeout);
                AddAttribute(node, "crca", medap.CheckRootCA);
                AddAttribute(node, "ccer", medap.CheckCert);
                // clog is written only when true.
                if (medap.CheckLogin) {
                    AddAttribute(node, "clog", medap.CheckLogin);
                }
                
                // Username and password are written only when GetMappedText succeeds; a failed
                // mapping drops the attribute.
                if (medap.CheckLogin) {
                    String str = null;
                    if (medap.LiUsername?.GetMappedText(out str) ?? false) {
                        AddAttribute(node, "un", str);
                    }
                    if (medap.LiPassword?.GetMappedText(out str) ?? false) {
                        AddAttribute(node, "pw", str);
                    }
                }
                // asrv is always written, while the auxiliary host, port and path only follow when
                // it is true, matching the read side.
                AddAttribute(node, "asrv", medap.HasAuxServer);
                if (medap.HasAuxServer) {
                    AddAttribute(node, "ahost", medap.AuxHost);
                    AddAttribute(node, "aport", medap.AuxPort);
                    AddAttribute(node, "apath", medap.AuxBasePath);
                }
            }
            // The SAS token is written only when the password maps successfully; otherwise
            // ReadDataStorage finds no sastok.
            var azure = storage as AzureBlobServer;
            if (azure != null) {
                AddAttribute(node, "cont", azure.Container);
                AddAttribute(node, "api", azure.Api);
                AddAttribute(node, "path", azure.BasePath);
                AddAttribute(node, "acc", azure.UserName);
                String str = null;
                if (azure.Password?.GetMappedText(out str) ?? false) {
                    AddAttribute(node, "sastok", str);
                }
            }
        }

        /// <summary>
        /// The attribute names here mirror ReadSecondaryProcessing, including wait for WaitTime.
        /// </summary>
        private void WriteSecondaryProcessing(ISecondaryProcessing secProc, XmlNode root) {
            var targets = root.OwnerDocument.CreateElement("SecondaryProcessing");
            root.AppendChild(targets);

            AddAttribute(targets, "comment", secProc.Comment);
            AddAttribute(targets, "visible", secProc.Visible);
            AddAttribute(targets, "cmdLine", secProc.CmdLine);
            AddAttribute(targets, "workDir", secProc.WorkDir);
            AddAttribute(targets,"wait",secProc.WaitTime);
        }

        /// <summary>
        /// Like WriteDataStorage, but under a Source element that ReadConversion assigns to
        /// conversion.Source.
        /// </summary>
        private void WriteSource(IDataStorage storage, XmlNode root) {
            var targets = root.OwnerDocument.CreateElement("Source");
            root.AppendChild(targets);

            this.SetDataStorage(storage, targets);
            if (storage is IStorageServer) {
                this.SetStorageServer(storage as IStorageServer, targets);
            }
        }

        /// <summary>
        /// Only base storage attributes are written for the temporary storage, with no type and no
        /// server settings.
        /// </summary>
        private void WriteTemporary(IDataStorage storage, XmlNode root) {
            var targets = root.OwnerDocument.CreateElement("Temporary");
            root.AppendChild(targets);

            this.SetDataStorage(storage, targets);
        }

        /// <summary>
        /// Writes one transport configuration, storing all timing values, including those
        /// ReadTransport skips when their enabling value is 0. The Target storage, hardware
        /// interface, MQTT broker and, for SSL configurations, the negotiation server follow as
        /// child elements.
        /// </summary>
        private void WriteTransport(TransportConfiguration transportConfiguration, XmlNode root) {
            var tmp = root.OwnerDocument.CreateElement("TransportConfiguration");
            root.AppendChild(tmp);

            AddAttribute(tmp,"type", transportConfiguration.GetType().Name);
            AddAttribute(tmp,"continueEnd", transportConfiguration.ContinueEnd);
            AddAttribute(tmp,"durationEnd", transportConfiguration.DurationEnd);
            AddAttribute(tmp,"durationPeriod", transportConfiguration.DurationPeriod);
            AddAttribute(tmp,"durationStartup", transportConfiguration.DurationStartUp);
            AddAttribute(tmp,"fastRetryCount", transportConfiguration.FastRetryCount);
            AddAttribute(tmp,"fastRetryTime", transportConfiguration.FastRetryTime);
            AddAttribute(tmp,"fileSize", transportConfiguration.FileSize);
            // fcpr is left out when CompressionType is 0.
            if (transportConfiguration.CompressionType > 0) {
                AddAttribute(tmp, "fcpr", transportConfiguration.CompressionType);
            }
            AddAttribute(tmp,"klemme15End", transportConfiguration.Klemme15End);
            AddAttribute(tmp,"period", transportConfiguration.Period);
            AddAttribute(tmp, "slowRetryCount", transportConfiguration.SlowRetryCount);
            AddAttribute(tmp,"slowRetryTime", transportConfiguration.SlowRetryTime);
            AddAttribute(tmp, "startupTime", transportConfiguration.StartUpTime);
            AddAttribute(tmp,"id", transportConfiguration.Id);
            AddAttribute(tmp, "comment", transportConfiguration.Comment);
            AddAttribute(tmp, "name", transportConfiguration.Name);
            AddAttribute(tmp, "group", transportConfiguration.GroupFilled);
            AddAttribute(tmp, "net", transportConfiguration.NetAvailable);
            // An empty Uuid is replaced on the model object itself, so later saves of the same
            // object keep the same GUID.
            if (transportConfiguration.Uuid == Guid.Empty) {
                transportConfiguration.Uuid = Guid.NewGuid();
            }
            AddAttribute(tmp, "guid", transportConfiguration.Uuid.ToString());

            if (transportConfiguration.Target != null) {
                // The target is always written with server attributes, and ReadTargets then takes
                // the first Storage child that is an IStorageServer.
                this.WriteStorage(transportConfiguration.Target, tmp);
            }
            if (transportConfiguration.HardwareInterface != null) {
                // The hardware interface is written by WriteInterface and read back by
                // ReadInterface from the HardwareInterface child.
                this.WriteInterface(transportConfiguration.HardwareInterface, tmp);
            }
            if (transportConfiguration.MqttBrokerInfo != null) {
                this.WriteMqttServer(transportConfiguration.MqttBrokerInfo, tmp);
            }

            var sslConfig = transportConfiguration as SslTransportConfiguration;
            // Negotiation holds the storage and server attributes directly on its own element, and
            // ReadTransport passes that element to ReadDataStorage.
            if (sslConfig?.Negotiation != null) {
                var negotiation = root.OwnerDocument.CreateElement("Negotiation");
                tmp.AppendChild(negotiation);

                this.SetDataStorage(sslConfig.Negotiation, negotiation);
                this.SetStorageServer(sslConfig.Negotiation, negotiation);
            }
        }

        /// <summary>
        /// Writes the broker under an Mqtt element. The Scfg child is created first so it precedes
        /// Login and Certs, but its attributes are filled last. Login is added when the USERPASS
        /// bit is set and Certs when the CERTIFICATE bit is set, which ReadMqttServer turns back
        /// into the flag value.
        /// </summary>
        private void WriteMqttServer(MqttBroker broker, XmlNode root) {
            var tmp = root.OwnerDocument.CreateElement("Mqtt");
            root.AppendChild(tmp);
            var stat = tmp.OwnerDocument.CreateElement("Scfg");
            tmp.AppendChild(stat);

            AddAttribute(tmp, "host", broker.Host);
            AddAttribute(tmp, "port", broker.Port);
            AddAttribute(tmp ,"perm", broker.PermanentConn);
            // proto is written as "mqtts" for Protocol 0 and "none" otherwise; ReadMqttServer
            // always sets Protocol to 0 regardless.
            AddAttribute(tmp, "proto", broker.Protocol == 0 ? "mqtts" : "none");
            AddAttribute(tmp, "hbeat", broker.HBeat);
            if ((broker.CredType & eCredTypes.USERPASS) != 0) {
                var user = tmp.OwnerDocument.CreateElement("Login");
                tmp.AppendChild(user);
                AddAttribute(user, "user", broker.Username);
                string str = null;
                // The password attribute appears only when a password exists and maps
                // successfully.
                if (broker.Password?.GetMappedText(out str) ?? false) {
                    AddAttribute(user, "pass", str);
                }
            }
            if ((broker.CredType & eCredTypes.CERTIFICATE) != 0) {
                var cert = tmp.OwnerDocument.CreateElement("Certs");
                tmp.AppendChild(cert);
                // dct is always true here, because ReadMqttServer derives the certificate bit from
                // it.
                AddAttribute(cert, "dct", true);
            }
            AddAttribute(stat, "tp", broker.StatusTopic);
            AddAttribute(stat, "pr", broker.StatusPeriod);
        }

        /// <summary>
        /// Unlike WriteDataStorage, this writes server attributes without checking the type, since
        /// the parameter is already an IStorageServer.
        /// </summary>
        private void WriteStorage(IStorageServer storage, XmlNode root) {
            var targets = root.OwnerDocument.CreateElement("Storage");
            root.AppendChild(targets);

            this.SetDataStorage(storage, targets);
            this.SetStorageServer(storage, targets);
        }

        /// <summary>
        /// Writes the server type as the runtime class name. MedapServer and AzureBlobServer get
        /// only the type here because SetDataStorage already wrote their own attributes; all others
        /// get the address, credentials, port, limits and, for FTPS, the TLS and certificate
        /// settings.
        /// </summary>
        private void SetStorageServer(IStorageServer storage, XmlNode node) {
            AddAttribute(node, "type", storage.GetType().Name);
            if ((! (storage is MedapServer)) && (!(storage is AzureBlobServer))) {
                // Address is used without a null check, so these server types need an address to
                // be saved.
                AddAttribute(node, "address", storage.Address.ToString());
                // dynamic is written only when true.
                if (storage.DynamicResolve) {
                    AddAttribute(node, "dynamic", storage.DynamicResolve);
                }
                AddAttribute(node, "isEncrypted", storage.IsEncrypted);
                string pw;
                // The out value is written whatever GetMappedText returns.
                storage.Password.GetMappedText(out pw);
                AddAttribute(node, "password", pw);
                AddAttribute(node, "port", storage.Port);
                AddAttribute(node, "sessionLimit", storage.SessionLimit);
                AddAttribute(node, "user", storage.UserName);
                AddAttribute(node, "timeout", storage.Timeout);

                var secure = storage as FtpsServer;
                if (secure != null) {
                    AddAttribute(node, "etls", secure.ExplicitTLS);
                    AddAttribute(node, "vscrt", secure.VerifyServerCert);
                    AddAttribute(node, "vsuri", secure.VerifyServerUri);
                    // cred is written only for CERTIFICATE or BOTH; any other credential type is
                    // omitted and reads back as 1.
                    if (secure.CredType == eCredTypes.CERTIFICATE || secure.CredType == eCredTypes.BOTH) {
                        AddAttribute(node, "cred", (int)secure.CredType);
                    }
                    else {
                        // The RootCertificate element is written when the server certificate is
                        // verified and cred is not written, matching the conditions under which
                        // ReadDataStorage reads it.
                        if (secure.VerifyServerCert) {
                            XmlNode tmp = node.OwnerDocument.CreateElement("RootCertificate");
                            node.AppendChild(tmp);
                            if ((secure.RootCertificate != null) && (secure.RootCertificate.Length > 0)) {
                                // InsertLineBreaks splits the Base64 text into lines, and
                                // FromBase64String skips that whitespace when reading.
                                string CertificateAsBase64String = Convert.ToBase64String(secure.RootCertificate, 0, secure.RootCertificate.Length, Base64FormattingOptions.InsertLineBreaks);
                                tmp.InnerText = CertificateAsBase64String;
                            }
                            // info is written even without certificate bytes; on read, an empty
                            // certificate also clears the info.
                            AddAttribute(tmp, "info", secure.RootCertificateInfo);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// All loggers go under one DataLoggerList element, which Load finds by name and parses
        /// last.
        /// </summary>
        private void WriteLogger(Collection<IDataLogger> logger, XmlNode root) {
            var allLogger = root.OwnerDocument.CreateElement("DataLoggerList");
            root.AppendChild(allLogger);

            foreach (var dataLogger in logger) {
                this.WriteLogger(dataLogger, allLogger);
            }
        }

        /// <summary>
        /// Writes one logger: the short class name as type, the optional configuration, identity
        /// fields, protection for secure devices, firmware, API level, and references to its
        /// conversion and transport by Id. Instrumentation and Licenses are added as array nodes
        /// when present.
        /// </summary>
        private void WriteLogger(IDataLogger logger, XmlNode root) {
            XmlNode tmp = root.OwnerDocument.CreateElement("DataLogger");
            root.AppendChild(tmp);

            AddAttribute(tmp, "type", logger.GetType().Name);

            if (logger.Configuration != null) {
                AddAttribute(tmp, "configuration", logger.Configuration.Guid.ToString());
            }

            AddAttribute(tmp, "phoneNumber", logger.PhoneNumber);
            AddAttribute(tmp, "serNo", logger.SerNo);
            AddAttribute(tmp, "vin", logger.Vin);
            var secure = logger as ISecureDevice;
            // Protection attributes appear only for protected devices, so an unprotected device
            // has no useProt attribute.
            if (secure != null && secure.IsProtected) {
                AddAttribute(tmp, "useProt", true);
                if (secure.DevicePassword != null) {
                    string pw;
                    // The out value of GetMappedText is written whatever the call returns.
                    secure.DevicePassword.GetMappedText(out pw);
                    AddAttribute(tmp, "password", pw);
                }

                AddAttribute(tmp, "PLev", (int) secure.Strength);
            }

            AddAttribute(tmp, "deleteData", logger.DeleteData);
            // Firmware is omitted when null, and ReadDataLogger then leaves it unset.
            if (logger.Firmware != null) {
                AddAttribute(tmp, "firmware", logger.Firmware);
            }

            AddAttribute(tmp, "apiLevel", logger.ApiLevel);
            // Only the Id is stored. ReadLogger relinks it through the lookups filled from the
            // project lists, so a conversion or transport that is not in those lists cannot be
            // relinked on load.
            if (logger.Conversion != null) {
                AddAttribute(tmp, "conversion", logger.Conversion.Id);
            }
            if (logger.Transport != null) {
                AddAttribute(tmp, "transport", logger.Transport.Id);
            }
            // Both arrays are optional and written through AddArrayNode, to be read back by
            // GetArrayNode.
            if (logger.Instrumentation != null) {
                AddArrayNode(tmp, "Instrumentation", logger.Instrumentation);
            }
            if (logger.Licenses != null) {
                AddArrayNode(tmp, "Licenses", logger.Licenses);
            }
        }
        #endregion writing
    }
}
