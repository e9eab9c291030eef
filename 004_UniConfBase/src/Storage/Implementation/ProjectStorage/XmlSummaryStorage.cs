/*
 * Loads and saves a project summary: XML rooted at VelmerixProjectSummary listing project and
 * configuration files, kept as plain files or in a zip archive whose entry proj.ucfx holds the
 * summary and whose other entries are named after the listed files. A CanHandle overload must
 * succeed first; the stream variant opens the archive, parses and checks the summary and sets
 * Location. Load reads that parsed document, refuses lists with maxVer above 8 and loads
 * configurations before projects so projects can be linked to them. Write saves each listed file
 * through StorageFactory, then the summary, and collects failed file names.
 */
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Xml;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
    public class XmlSummaryStorage : XmlBasicStorage, ISummaryStorage, IDisposable
    {
        /// <summary>
        /// Values combine as flags: Load can OR CONFIGVERSION and PROJECTVERSION into 0x0A when
        /// both lists are too new, while the CanHandle overloads only set NOERROR or SUMMARYFORMAT
        /// and Load assigns NOLOCATION or XMLFORMAT alone.
        /// </summary>
        [Flags]
        public enum eFileErrorType
        {
            /// <summary>
            /// No error detected, that means that the file was saved is the current saver is used.
            /// </summary>
            NOERROR = 0,
            /// <summary>
            /// Summary format is not the expected one (summary could not be loaded)
            /// </summary>
            SUMMARYFORMAT = 0x01,
            /// <summary>
            /// Configurations that are saved are not in the correct format. No support for loading/storing it.
            /// </summary>
            CONFIGVERSION = 0x02,
            /// <summary>
            /// Configurations have new API, that support for saving/loading the configurations apropriately
            /// </summary>
            CONFIGAPI = 0x04,
            /// <summary>
            /// Projects that are saved are not in the correct format. No support for loading/storing that.
            /// </summary>
            PROJECTVERSION = 0x08,



            /// <summary>
            /// No place where to store the data (no specification where to save it)
            /// </summary>
            NOLOCATION = 0x0100,
            /// <summary>
            /// Set by Load when the parsed document has no root element.
            /// </summary>
            XMLFORMAT = 0x0200,
        };

        /// <summary>
        /// File names that failed to save or load, as written in the summary; SaveSummary clears
        /// both lists, Load clears them after its location and root checks.
        /// </summary>
        private readonly Collection<string> errorProjects;
        private readonly Collection<string> errorConfigurations;
        /// <summary>
        /// Highest configuration API level and version and highest project version, recomputed by
        /// each save; maxProjVer then picks the summary's fileVersion.
        /// </summary>
        private int maxConfApi, maxConfVer, maxProjVer;

        /// <summary>
        /// Set by the CanHandle overloads: false for a file path, so Load opens listed files
        /// directly; true for a stream, so they are read as archive entries.
        /// </summary>
        private bool useZip;
        /// <summary>
        /// Archive over the caller's stream, opened by the stream CanHandle and set back to null
        /// when that check fails; SaveSummary writes through it when it exists.
        /// </summary>
        private ZipArchive zip;

        internal XmlSummaryStorage()
        {
            errorConfigurations = new Collection<string>();
            errorProjects = new Collection<string>();
        }

        public Collection<string> ErrorConfigurations { get { return this.errorConfigurations; } }
        public Collection<string> ErrorProjects { get { return this.errorProjects; } }

        public eFileErrorType FileErrorType { get; protected set; }

        /// <summary>
        /// File path variant: clears useZip and uses the inherited three-argument check, mapping a
        /// rejection to SUMMARYFORMAT.
        /// </summary>
        public override bool CanHandle(string filePath)
        {
            useZip = false;
            bool retVal = CanHandle(filePath, "VelmerixProjectSummary", "3.00");
            this.FileErrorType = retVal ? eFileErrorType.NOERROR : eFileErrorType.SUMMARYFORMAT;
            return retVal;
        }

        /// <summary>
        /// Stream variant with the same result mapping; fileName becomes Location on success, so
        /// the Uri constructor has to accept it, for example as an absolute file path.
        /// </summary>
        public override bool CanHandle(Stream stream, string fileName)
        {
            bool retVal = CanHandle(stream, fileName, "VelmerixProjectSummary", "3.00");
            this.FileErrorType = retVal ? eFileErrorType.NOERROR : eFileErrorType.SUMMARYFORMAT;
            return retVal;
        }

        /// <summary>
        /// Returns true either for an archive whose proj.ucfx has the expected root name and a
        /// major version no newer than the argument's, or for a stream treated as new, for which a
        /// create-mode archive is prepared. On success zip stays open for Load or SaveSummary.
        /// </summary>
        protected bool CanHandle(Stream stream, string fileName, string rootName, string version)
        {
            useZip = true;
            bool retVal = false;

            // check the input argument
            if (stream == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Rewinds so the archive is read from the start even if the stream was used before;
            // setting Position needs a seekable stream.
            stream.Position = 0L;

            if (Xml == null)
            {
                Xml = new XmlDocument();
            }

            // Read mode only for a non-empty MemoryStream or a non-memory stream that cannot be
            // written; an empty MemoryStream or a writable FileStream leads to create mode, a
            // read-only FileStream to read mode.
            bool loadFromStream = true; // the default behavior -- try to load
            MemoryStream ms = stream as MemoryStream;
            if (ms != null)
            {
                // we want to try loading only if there is something in the memory stream
                loadFromStream = (ms.Length != 0);
            }
            else
            {
                // If we can write, that means that the stream is not even secret, but empty -- not a file yet, create one
                if (stream.CanWrite)
                {
                    loadFromStream = false;
                }
            }

            try
            {
                // We already do it elsewhere if the stream is not a memory stream. Otherwise we need to take care:
                // - OnLoad the stream is NOT disposed, so the calle should take care of disposing it
                // - OnSave the stream IS disposed (we need to collect zip file afterwards)
                if (loadFromStream)
                {
                    // If there was data to load, open stream in read mode
                    zip = new ZipArchive(stream, ZipArchiveMode.Read, true);

                    // Without a proj.ucfx entry StreamLocation is null and the check stays false.
                    this.StreamLocation = zip.GetEntry("proj.ucfx")?.Open();

                    if (StreamLocation != null)
                    {
                        Xml.Load(StreamLocation);

                        XmlNode root = Xml.DocumentElement;
                        if (root == null)
                        {
                            retVal = false;
                        }
                        else
                        {
                            Version = GetVersionAttribute(root, "fileVersion");

                            // Now check if the file conforms to the version
                            VelmerixVersion loadedVelmerixVersion = new VelmerixVersion() { VersionString2Dig = version };
                            // Both the root name and the version must fit; only the major parts
                            // are compared, so a file with a higher minor version of the same
                            // major is still accepted.
                            retVal = root.Name == rootName;

                            // check also the version now!!!
                            retVal &= Version.Major <= loadedVelmerixVersion.Major;
                        }
                        // The entry is closed once parsed; the XmlDocument keeps the content and
                        // the archive stays open for the listed files.
                        this.StreamLocation.Dispose();
                    }
                }
                else
                {
                    // nothing to load, create a new archive
                    zip = new ZipArchive(stream, ZipArchiveMode.Create, true);

                    // A new archive gets the version passed in; StreamLocation stays null until
                    // SaveSummary creates the proj.ucfx entry.
                    Version = new VelmerixVersion(version);
                    this.StreamLocation = null;

                    retVal = true;
                }
            }
            catch (InvalidDataException)
            {
                // Each listed exception type, and through the last catch any other, ends in false;
                // the finally block then releases the archive.
                retVal = false;
            }
            catch (XmlException)
            {
                retVal = false;
            }
            catch (ArgumentException)
            {
                retVal = false;
            }
            catch (IOException)
            {
                retVal = false;
            }
            catch (UnauthorizedAccessException)
            {
                retVal = false;
            }
            catch (SecurityException)
            {
                retVal = false;
            }
            catch (NotSupportedException)
            {
                retVal = false;
            }
            catch
            {
                retVal = false;
            }
            finally
            {
                // On success Location is set from fileName; on failure the archive is disposed and
                // nulled so Load, SaveSummary and Dispose don't use a half-opened one.
                if (retVal)
                {
                    this.Location = new Uri(fileName);
                }
                else
                {
                    //cleanup
                    zip?.Dispose();
                    zip = null;
                }
            }
            return retVal;
        }

        public ProjectSummary Load()
        {
            // Load works on the document already parsed by CanHandle and does not read the stream
            // again; FileErrorType is reset for this call.
            this.FileErrorType = eFileErrorType.NOERROR;

            if (this.Location == null)
            {
                // The flag is set before throwing, so it can be read after the exception.
                this.FileErrorType = eFileErrorType.NOLOCATION;
                throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
            }

            XmlNode root = this.Xml.DocumentElement;
            if (root == null)
            {
                this.FileErrorType = eFileErrorType.XMLFORMAT;
                return null;
            }

            // Create the summary with the name found in the project summary element in the XML
            ProjectSummary summary = new ProjectSummary();

            // name is read without a check while FilePath is optional; with no or an empty
            // FilePath the summary's FileName falls back to Location.
            XmlNode attribute = root.Attributes.GetNamedItem("name");
            summary.Name = attribute.Value;
            attribute = root.Attributes.GetNamedItem("FilePath");
            if (attribute != null)
            {
                summary.FileName = attribute.Value;
            }

            if (string.IsNullOrEmpty(summary.FileName))
            {
                summary.FileName = this.Location.ToString();
            }

            errorConfigurations.Clear();
            errorProjects.Clear();

            XmlNode projects = null;
            XmlNode configurations = null;
            // If a list element appears twice, the later one is used.
            foreach (XmlNode node in root.ChildNodes)
            {
                if ("UniConfConfigurations".Equals(node.Name))
                {
                    configurations = node;
                    XmlElement configNode = configurations as XmlElement;
                    int volume;
                    // maxVer is written by SaveConfigurations; a value above 8, such as 9, marks
                    // the list as too new, while a missing or non-numeric value sets no flag.
                    if ((configNode != null) && (int.TryParse(configNode.GetAttribute("maxVer"), NumberStyles.Integer, CultureInfo.InvariantCulture, out volume)))
                    {
                        if (volume > 8)
                        {
                            this.FileErrorType |= eFileErrorType.CONFIGVERSION;
                        }
                    }
                }
                if ("UniConfProjects".Equals(node.Name))
                {
                    projects = node;
                    XmlElement projNode = projects as XmlElement;
                    int volume;
                    if ((projNode != null) && (int.TryParse(projNode.GetAttribute("maxVer"), NumberStyles.Integer, CultureInfo.InvariantCulture, out volume)))
                    {
                        if (volume > 8)
                        {
                            this.FileErrorType |= eFileErrorType.PROJECTVERSION;
                        }
                    }
                }
            }


            // Any flag makes Load return null without reading a listed file. Configurations are
            // read first because ExtractProjects matches project references against
            // summary.Configurations.
            if (this.FileErrorType == eFileErrorType.NOERROR)
            {
                if (configurations != null)
                {
                    ExtractConfigurations(summary, configurations);
                }

                if (projects != null)
                {
                    ExtractProjects(summary, projects);
                }
            }
            else
            {
                summary = null;
            }

            return summary;
        }

        /// <summary>
        /// Null or a summary without FileName is rejected before anything is written; the result is
        /// that of SaveSummary.
        /// </summary>
        public bool Write(ProjectSummary summary)
        {
            // check the input argument
            if (summary == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            if (string.IsNullOrEmpty(summary.FileName))
            {
                throw new ArgumentException(Resources.ArgumentExceptionValue, MethodBase.GetCurrentMethod().GetParameters()[0].Name);
            }

            return SaveSummary(summary);
        }

        /// <summary>
        /// Replaces the configuration reference of a loaded project and of each of its loggers with
        /// the first configuration in the list whose Guid matches, so they share the objects the
        /// summary holds; with no match the loaded reference is kept. Loggers are updated through
        /// Configuration_NoCheck.
        /// </summary>
        private static void ResolveConfigurations(Project project, Collection<RecordingConfiguration> configurations)
        {
            if (project.Configuration != null)
            {
                foreach (RecordingConfiguration config in configurations)
                {
                    if (config.Guid == project.Configuration.Guid)
                    {
                        project.Configuration = config;
                        break;
                    }
                }
            }

            foreach (IDataLogger dataLogger in project.DataLogger)
            {
                if (dataLogger.Configuration != null)
                {
                    foreach (RecordingConfiguration config in configurations)
                    {
                        if (config.Guid == dataLogger.Configuration.Guid)
                        {
                            dataLogger.Configuration_NoCheck = config;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Escapes the text and returns it as is when it forms an absolute URI, or resolved against
        /// summary.FileName by CalculateSourcePath when relative; "cfg/a b.cfg" becomes the
        /// relative "cfg/a%20b.cfg" before resolving. Empty or unusable text gives null, which the
        /// callers skip without an error entry.
        /// </summary>
        private static string ExtractUri(ProjectSummary summary, string uriPart)
        {
            string uriReturn = null;

            if (!string.IsNullOrEmpty(uriPart))
            {
                uriPart = Uri.EscapeUriString(uriPart);
                if (Uri.IsWellFormedUriString(uriPart, UriKind.Absolute))
                {
                    uriReturn = uriPart;
                }
                else if (Uri.IsWellFormedUriString(uriPart, UriKind.Relative))
                {
                    uriReturn = CalculateSourcePath(summary.FileName, uriPart);
                }
            }

            return uriReturn;
        }

        private bool SaveSummary(ProjectSummary summary)
        {
            // Step #0: Load the structure
            if (Xml == null)
            {
                Xml = new XmlDocument();
            }
            else
            {
                // Clears the previous content, as a document takes only one root element and a
                // second VelmerixProjectSummary could not be appended.
                Xml.RemoveAll();
            }

            errorConfigurations.Clear();
            errorProjects.Clear();

            // Step #1: Create the summary
            XmlNode summaryRoot = Xml.CreateElement("VelmerixProjectSummary");
            // Single & so both lists are saved and both error lists filled even if the first
            // fails; on either failure false is returned before the root joins the document, so no
            // summary is written.
            if (!(SaveProjects(summaryRoot, summary.Projects) &
                SaveConfigurations(summaryRoot, summary.Configurations)))
            {
                return false;
            }

            XmlAttribute attribute = Xml.CreateAttribute("fileVersion");
            // maxProjVer comes from SaveProjects just above: all projects at version 1 give 2.00,
            // any project at 2 or more gives 3.00.
            attribute.Value = (maxProjVer > 1 ? "3.00" : "2.00");
            summaryRoot.Attributes.Append(attribute);

            attribute = Xml.CreateAttribute("name");
            attribute.Value = summary.Name;
            summaryRoot.Attributes.Append(attribute);

            Xml.AppendChild(summaryRoot);

            // Save the summary
            
            if (zip != null)
            {
                // The summary becomes the proj.ucfx entry, the name CanHandle looks for, and that
                // entry stream is assigned to StreamLocation before base.Write.
                StreamLocation = zip.CreateEntry("proj.ucfx").Open();
                // Disposing the archive afterwards writes its central directory, which a readable
                // zip needs; the caller's stream stays open.
                base.Write();

                //Proper finalization of the zip is needed
                zip.Dispose();
            }
            else
            {
                // Without an archive the base class writes the document to its own target.
                base.Write();
            }


            return true;
        }

        /// <summary>
        /// Saves each configuration and adds a Configuration element with its path relative to the
        /// summary, its API level and version, then records the maxima on the UniConfConfigurations
        /// element. Returns false when any configuration failed; its element is still written.
        /// </summary>
        private bool SaveConfigurations(XmlNode root, Collection<RecordingConfiguration> configurations)
        {
            bool retVal = true;

            XmlElement configs = root.OwnerDocument.CreateElement("UniConfConfigurations");
            maxConfApi = 0;
            maxConfVer = 0;
            foreach (RecordingConfiguration config in configurations)
            {
                // Get the data and prepare it for saving.
                string configPath = GetAbsolutePath(config.FileName);
                
                IConfigStorage saver = null;
                Stream stream = null;

                // In archive mode each file goes into an entry named by its file name alone,
                // folders dropped; the absolute configPath is used only without an archive.
                if (zip != null)
                {
                    try
                    {
                        string name = Path.GetFileName(config.FileName);
                        stream = zip.CreateEntry(name).Open();
                    
                        // An exception while creating the entry or finding a storage counts as a
                        // failed save.
                        saver = StorageFactory<IConfigStorage>.GetStorage(stream, name);
                    }
                    catch
                    {
                        saver = null;
                    }
                }
                else
                {
                    saver = StorageFactory<IConfigStorage>.GetStorage(configPath);
                }

                // A failed configuration is listed by its file name as it stood before the rewrite
                // to a relative path below.
                if ((saver == null) || !saver.Write(config))
                {
                    this.errorConfigurations.Add(config.FileName);
                    retVal = false;
                }

                //finalize possible streaming operation
                try
                {
                    if (stream != null)
                        stream.Close();
                }
                catch { }

                XmlElement configElement = root.OwnerDocument.CreateElement("Configuration");
                root.OwnerDocument.CreateAttribute("FilePath");
                // The relative path is written and also stored back into config.FileName, so the
                // saved model then carries paths relative to the summary.
                configPath = GetRelativePath(config.FileName);
                configElement.InnerText = configPath;
                config.FileName = configPath;
                configs.AppendChild(configElement);

                // Store the API level for stored configurations
                int value = config.CalculateApiLevel();
                configElement.SetAttribute("api", value.ToString());
                maxConfApi = Math.Max(maxConfApi, value);

                // Store the file version
                value = config.CalculateConfVersion();
                configElement.SetAttribute("ver", value.ToString());
                maxConfVer = Math.Max(maxConfVer, value);
            }

            configs.SetAttribute("maxApi", maxConfApi.ToString());
            configs.SetAttribute("maxVer", maxConfVer.ToString());

            root.AppendChild(configs);
            return retVal;
        }

        /// <summary>
        /// Same scheme as SaveConfigurations for projects: each is saved, listed with its relative
        /// path and ProjVersion, and the highest version goes into maxVer and maxProjVer.
        /// </summary>
        private bool SaveProjects(XmlNode root, Collection<Project> projects)
        {
            bool retVal = true;

            XmlElement projs = root.OwnerDocument.CreateElement("UniConfProjects");
            maxProjVer = 0;

            foreach (Project project in projects)
            {
                // Get the data and prepare it for saving.
                string projectPath = GetAbsolutePath(project.FileName);
                
                IProjectStorage saver;

                Stream stream = null;
                if (zip != null)
                {
                    try
                    {
                        string name = Path.GetFileName(project.FileName);
                        stream = zip.CreateEntry(name).Open();

                        saver = StorageFactory<IProjectStorage>.GetStorage(stream, name);
                    }
                    catch
                    {
                        saver = null;
                    }
                }
                else
                {
                    saver = StorageFactory<IProjectStorage>.GetStorage(projectPath);
                }

                if ((saver == null) || !saver.Write(project))
                {
                    this.errorProjects.Add(project.FileName);
                    retVal = false;
                }

                //finalize possible streaming operation
                try
                {
                    if (stream != null)
                        stream.Close();
                }
                catch { }

                XmlElement projectElement = root.OwnerDocument.CreateElement("Project");
                projectPath = GetRelativePath(project.FileName);
                projectElement.InnerText = projectPath;
                project.FileName = projectPath;
                projs.AppendChild(projectElement);

                // Store the file version
                int value = project.ProjVersion;
                projectElement.SetAttribute("ver", value.ToString());
                maxProjVer = Math.Max(maxProjVer, value);
            }

            projs.SetAttribute("maxVer", maxProjVer.ToString());
            root.AppendChild(projs);
            return retVal;
        }

        /// <summary>
        /// Loads each listed configuration and adds it to the summary; entries that can't be
        /// resolved to a path are skipped, those that can't be found or loaded are listed in
        /// errorConfigurations by their text in the summary.
        /// </summary>
        private void ExtractConfigurations(ProjectSummary summary, XmlNode root)
        {
            // We only need to read one at a time. It will be flushed/reused in the next open/close loop
            Stream stream = null;

            foreach (XmlNode node in root.ChildNodes)
            {
                // The previous entry stream is only released here, after its loader's Load has
                // run, and the last one after the loop.
                stream?.Dispose();
                stream = null;

                if ("Configuration".Equals(node.Name))
                {
                    string configPath = ExtractUri(summary, node.InnerText);
                    if (!string.IsNullOrEmpty(configPath))
                    {
                        IConfigStorage loader = null;

                        if (useZip)
                        {
                            try
                            {
                                string name = Path.GetFileName(configPath);
                                
                                // The entry is looked up by file name only; a missing entry gives
                                // a null stream that is passed to GetStorage as is.
                                stream = zip.GetEntry(name)?.Open();

                                loader = StorageFactory<IConfigStorage>.GetStorage(stream, configPath);
                                
                            }
                            catch
                            {
                                loader = null;
                            }
                        }
                        else
                        {
                            loader = StorageFactory<IConfigStorage>.GetStorage(configPath);
                        }

                        if (loader == null)
                        {
                            this.errorConfigurations.Add(node.InnerText);
                        }
                        else
                        {
                            RecordingConfiguration config = loader.Load();
                            if (config == null)
                            {
                                this.errorConfigurations.Add(node.InnerText);
                            }
                            else
                            {
                                // make the path in the file relative to the summary
                                Uri absoluteUri = new Uri(config.FileName, UriKind.RelativeOrAbsolute);
                                if (absoluteUri.IsAbsoluteUri)
                                {
                                    absoluteUri = this.Location.MakeRelativeUri(absoluteUri);
                                    config.FileName = absoluteUri.ToString();
                                }

                                // add it to the summary;
                                summary.AddConfiguration(config);
                            }
                        }
                    }
                }
            }

            stream?.Dispose();
        }

        /// <summary>
        /// Mirrors ExtractConfigurations for projects, and links each loaded project to the
        /// configurations already in the summary before adding it.
        /// </summary>
        private void ExtractProjects(ProjectSummary summary, XmlNode root)
        {
            // We only need to read one at a time. It will be flushed/reused in the next open/close loop
            Stream stream = null;
            foreach (XmlNode node in root.ChildNodes)
            {
                stream?.Dispose();
                stream = null;

                if ("Project".Equals(node.Name))
                {
                    string projPath = ExtractUri(summary, node.InnerText);
                    if (!string.IsNullOrEmpty(projPath))
                    {
                        IProjectStorage loader = null;

                        if (useZip)
                        {
                            try
                            {
                                string name = Path.GetFileName(projPath);

                                stream = zip.GetEntry(name)?.Open();
                                loader = StorageFactory<IProjectStorage>.GetStorage(stream, projPath);
                            }
                            catch
                            {
                                loader = null;
                            }
                        }
                        else
                        {
                            loader = StorageFactory<IProjectStorage>.GetStorage(projPath);
                        }


                        if (loader == null)
                        {
                            this.errorProjects.Add(node.InnerText);
                        }
                        else
                        {
                            Project project = loader.Load();
                            if (project == null)
                            {
                                this.errorProjects.Add(node.InnerText);
                            }
                            else
                            {
                                ResolveConfigurations(project, summary.Configurations);

                                // make the path in the file relative to the summary
                                Uri absoluteUri = new Uri(project.FileName, UriKind.RelativeOrAbsolute);
                                if (absoluteUri.IsAbsoluteUri)
                                {
                                    absoluteUri = this.Location.MakeRelativeUri(absoluteUri);
                                    project.FileName = absoluteUri.ToString();
                                }

                                // add it to the summary;
                                summary.AddProject(project);
                            }
                        }
                    }
                }
            }

            stream?.Dispose();
        }

        /// <summary>
        /// Releases the archive; because of leaveOpen the caller's stream remains open and is the
        /// caller's to dispose.
        /// </summary>
        public void Dispose()
        {
            zip?.Dispose();
        }

    }
}
