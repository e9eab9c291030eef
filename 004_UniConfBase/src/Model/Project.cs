namespace DE.Velmerix.UniConf.Base.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using Basics;
    using DataLogger;
    using Interfaces;
    using Storage;
    using Storage.Implementation.DataStorage;

    /// <summary>
    /// This class contains all settings.
    /// </summary>
    public class Project
    {

        /// <summary>
        /// Baseed UniCAN2.
        /// </summary>
        public const int ProjVersion_UniCAN2 = 0x1;

        /// <summary>
        /// Based on UniCAN3.
        /// </summary>
        public const int ProjVersion_UniCAN3 = 0x2;

        /// <summary>
        /// Based on UniCAN4 for network files
        /// </summary>
        public const int ProjVersion_UniCAN3_Net = 0x3;

        /// <summary>
        /// Based on UniCAN3 single file
        /// </summary>
        public const int ProjVersion_ConvAutoSplit = 0x4;

        /// <summary>
        /// Based on UniCAN3 single file
        /// </summary>
        public const int ProjVersion_WpaEnterprise = 0x5;

        /// <summary>
        /// Based on UniCAN3 single file
        /// </summary>
        public const int ProjVersion_DeviceProt = 0x6;

        /// <summary>
        /// Based on UniCAN3 for azure cloud recording single file
        /// </summary>
        public const int ProjVersion_Azure = 0x7;

        /// <summary>
        /// Based on UniCAN3, support of device and MQTT credentials to be provided by certificates
        /// </summary>
        public const int ProjVersion_Cert = 0x8;

        /// <summary>
        /// Max value
        /// </summary>
        public const int ProjVersionMax = ProjVersion_Cert;

        #region Fields

        /// <summary>
        /// activeConversion and activeTransport stay null until they are set, and their setters
        /// accept only members of the matching list.
        /// </summary>
        private Conversion activeConversion;
        private TransportConfiguration activeTransport;
        private string fileName;
        private string name;
        private readonly Collection<Conversion> dataConversionList;
        private readonly Collection<TransportConfiguration> transportConfigurations;
        private readonly Collection<IDataLogger> dataLoggerList;
        /// <summary>
        /// Null until the setter is first called, and the setter itself rejects null.
        /// </summary>
        private RecordingConfiguration configuration;
        /// <summary>
        /// The setters keep both API levels at zero or above.
        /// </summary>
        private int apiLevel;
        private int apiLevel3;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Project" /> class. <para />
        /// </summary>
        public Project()
        {
            // The collections are readonly and created here, so they exist for the object's whole
            // lifetime. fileName and name start empty rather than null.
            this.dataConversionList = new Collection<Conversion>();
            this.dataLoggerList = new Collection<IDataLogger>();
            this.fileName = string.Empty;
            this.name = string.Empty;
            this.transportConfigurations = new Collection<TransportConfiguration>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the active conversion. It is used automatically for new dataloggers. <para />
        /// Must not set to null.
        /// </summary>
        /// <value>Active conversion</value>
        /// <exception cref="ArgumentException">
        /// Value is likely not suitable or plausible. <para />
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Value is null. <para />
        /// </exception>
        public Conversion ActiveConversion
        {
            get { return this.activeConversion; }

            set
            {
                if (value == null)
                {
                    // The two-argument constructor takes the parameter name first, here the
                    // setter's name, and then the message.
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }

                // Membership uses Collection.Contains, that is Equals, so the conversion must
                // first be added through AddDataConversion.
                if (dataConversionList.Contains(value))
                {
                    this.activeConversion = value; return;
                }

                var method = MethodBase.GetCurrentMethod();
                throw new ArgumentException(Resources.ArgumentException, method.Name);
            }
        }

        /// <summary>
        /// Gets or sets the active transport configuration. It is used automatically for new dataloggers. <para />
        /// Must not set to null
        /// </summary>
        /// <value>Active transport configuration</value>
        /// <exception cref="ArgumentNullException">
        /// Value is null. <para />
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Value is likely not suitable or plausible. <para />
        /// </exception>
        public TransportConfiguration ActiveTransportConfiguration
        {
            get { return this.activeTransport; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }

                // The value must already be in TransportConfigurations, normally through
                // AddTransportConfiguration.
                if (transportConfigurations.Contains(value))
                {
                    this.activeTransport = value; return;
                }

                var method = MethodBase.GetCurrentMethod();
                throw new ArgumentException(Resources.ArgumentException, method.Name);
            }
        }

        /// <summary>
        /// Gets or sets a recording configuration. <para />
        /// Must not set to null.
        /// </summary>
        /// <value>Recording configuration</value>
        /// <exception cref="ArgumentNullException">
        /// Value is null. <para />
        /// </exception>
        public RecordingConfiguration Configuration
        {
            get { return this.configuration; }

            set
            {
                if (value != null)
                {
                    this.configuration = value; return;
                }

                throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
            }
        }

        /// <summary>
        /// Gets all data conversion objects of the project.
        /// </summary>
        /// <value>Conversion collection</value>
        public Collection<Conversion> DataConversions
        {
            get { return this.dataConversionList; }
        }

        /// <summary>
        /// Gets all data logger objects of the project. <para />
        /// </summary>
        /// <value>Datalogger collection</value>
        public Collection<IDataLogger> DataLogger
        {
            get { return this.dataLoggerList; }
        }

        /// <summary>
        /// Gets or sets the file name.
        /// Must not set to null.
        /// </summary>
        /// <value>File name.</value>
        /// <exception cref="ArgumentNullException">Value is null</exception>
        /// <exception cref="ArgumentException">Value is likely not suitable or plausible</exception>
        public string FileName
        {
            get
            {
                // The value is stored as given and unescaped on read, so a stored "a%20b" comes
                // back as "a b".
                return Uri.UnescapeDataString(this.fileName);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }

                // The value is escaped only for the check, so "my file.ucp" is tested as
                // "my%20file.ucp", a valid relative URI. The original value is what gets stored.
                if (!Uri.IsWellFormedUriString(Uri.EscapeUriString(value), UriKind.RelativeOrAbsolute))
                {
                    var method = MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }

                this.fileName = value;
            }
        }

        /// <summary>
        /// Gets or sets a name of project.
        /// </summary>
        /// <value>Name of project</value>
        /// <exception cref="ArgumentNullException">
        /// Value is null.
        /// </exception>
        public string Name
        {
            get { return this.name; }

            set
            {
                if (value != null)
                {
                    this.name = value; return;
                }

                throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
            }
        }

        /// <summary>
        /// Gets a summary is a container for projects. A project can be integrated into a summary.
        /// </summary>
        /// <remarks>
        /// Read-only.
        /// </remarks>
        /// <value>Summary</value>
        public ProjectSummary Summary { get; internal set; }

        /// <summary>
        /// Gets all transport configurations of the project. <para />
        /// </summary>
        /// <value>Transportconfiguration collection</value>
        public Collection<TransportConfiguration> TransportConfigurations
        {
            get { return this.transportConfigurations; }
        }

        /// <summary>
        /// Gets or sets the application level. Needed for compatibility with old Apps and needed to ease migration from older versions to new version of UniCAN4.
        /// </summary>
        /// <value>Application level.</value>
        public int ApiLevel
        {
            get { return this.apiLevel; }
            // Negative input is clamped, so -3 becomes 0.
            set { this.apiLevel = (value > 0) ? value : 0; }
        }

        /// <summary>
        /// Gets or sets the application level. Needed for compatibility with old Apps and needed to ease migration from older versions to new version of UniCAN4.
        /// </summary>
        /// <value>Application level.</value>
        public int ApiLevel3
        {
            get { return this.apiLevel3; }
            // Negative input is clamped to 0, as in ApiLevel.
            set { this.apiLevel3 = (value > 0) ? value : 0; }
        }
        /// <summary>
        /// Gets the version for file synchronization to ensure that all file parts belong to gether and that all data loggers ar4e supported by a software version. <para />
        /// </summary>
        public int ProjVersion
        {

            // Returns the highest version that any feature of the project needs, starting at
            // ProjVersion_UniCAN2. The checks run from the highest version down, and each is
            // skipped once a higher version is reached, so none can lower the result. Examples: an
            // empty project gives 1, a UniCan3Logger alone gives 2, a network interface plus a
            // conversion with DnvAutoSplit gives 4, and any protected logger gives at least 6.
            get
            {
                int projVersion = ProjVersion_UniCAN2; // Starting value
                if (projVersion < ProjVersion_Cert)
                { // Check if certificate support is required
                    if (transportConfigurations != null)
                    {
                        bool requestProjV8 = false;
                        foreach (var tconfig in TransportConfigurations)
                        {
                            // A null MqttBrokerInfo yields null, which the comparison with true
                            // treats as no certificate. Device certificates count only for FTPS
                            // and SFTP targets.
                            if ((tconfig.MqttBrokerInfo?.CredType.HasFlag(eCredTypes.CERTIFICATE) == true) || (
                                 ((tconfig.Target is FtpsServer || tconfig.Target is SftpStorage) &&
                                   tconfig.UseDeviceCerts)))
                            {
                                requestProjV8 = true;
                                break;
                            }
                        }

                        if (requestProjV8) projVersion = ProjVersion_Cert;
                    }
                }
                if (projVersion < ProjVersion_Azure)
                { // Check if Azure support is required
                    if (transportConfigurations != null)
                    {
                        bool requestProjV7 = false;
                        foreach (var tconfig in TransportConfigurations)
                        {
                            // Any Azure blob target requires version 7.
                            if (tconfig.Target is AzureBlobServer)
                            {
                                requestProjV7 = true;
                                break;
                            }
                        }

                        if (requestProjV7) projVersion = ProjVersion_Azure;
                    }
                }
                // RequiresProtection walks all loggers on every read of this property.
                if ((projVersion < ProjVersion_DeviceProt) && (RequiresProtection))
                {
                    // device is either with PIN or Device specific Root cert is in use
                    projVersion = ProjVersion_DeviceProt;
                }
                if (projVersion < ProjVersion_WpaEnterprise)
                {
                    if (transportConfigurations != null)
                    {
                        foreach (var tconfig in transportConfigurations)
                        {
                            // Any network interface raises the result to 3, and the loop keeps
                            // scanning. A WLAN whose security is at or above WPA_EAP in enum order
                            // raises it to 5 and ends the loop.
                            if (tconfig.HardwareInterface is NetworkDataInterface)
                            {
                                projVersion = ProjVersion_UniCAN3_Net;
                                if (tconfig.HardwareInterface is Wlan wlan && wlan.WlanSecurity >= eWlanSecurity.WPA_EAP)
                                {
                                    projVersion = ProjVersion_WpaEnterprise;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (projVersion < ProjVersion_ConvAutoSplit)
                {
                    if (dataConversionList != null)
                    {
                        foreach (var entry in dataConversionList)
                        {
                            // This check is also reached with 3, so a network project with auto
                            // split ends at 4.
                            if (entry.ConversionAutoSplitData.DnvAutoSplit)
                            {
                                projVersion = ProjVersion_ConvAutoSplit;
                                break;
                            }
                        }
                    }
                }
                if (projVersion < ProjVersion_UniCAN3) // Check if UniCan3 or UniCan4 for Network is required
                {
                    if (dataLoggerList != null)
                    {
                        foreach (var dLog in dataLoggerList)
                        {
                            // Applies only when nothing above did. Any UniCan3Logger lifts 1 to 2.
                            if (dLog is UniCan3Logger)
                            {
                                projVersion = ProjVersion_UniCAN3;
                                break;
                            }
                        }
                    }
                }
                return projVersion;
            }
        }
        /// <summary>
        /// Gets a value indicating whether protection is applied. <para />
        /// </summary>
        /// <value><c>true</c> if [content is protected]; otherwise, <c>false</c>.</value>
        public bool RequiresProtection
        {
            get
            {
                foreach (IDataLogger dataLogger in this.dataLoggerList)
                {
                    // Returns true as soon as one logger implements ISecureDevice and reports
                    // IsProtected. Loggers without the interface never count, and an empty list
                    // gives false.
                    if (dataLogger is ISecureDevice sd && sd.IsProtected) return true;
                }

                return false;
            }
        }

        #endregion

        #region MethodsPublic

        /// <summary>
        /// Adds the data conversion. <para />
        /// Id of argument data conversion: Should be unsigned integer in the range from 1 to 255. If the Id is 0 and another conversion has the Id 0 too, 
        /// the Id will be replaced by next available Id in the range from 1 through 255. <para />
        /// </summary>
        /// <param name="conversion">The conversion.</param>
        /// <exception cref="ArgumentException"> Conversion list already contains similar converion. <para /> </exception>
        /// <exception cref="ArgumentNullException"> Conversion is null. <para /> </exception>
        public void AddDataConversion(Conversion conversion)
        {
            if (conversion == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // The ids are collected before the add, so the new conversion's own Id is not among
            // them.
            var ids = new System.Collections.Generic.List<uint>();
            foreach (var trans in DataConversions)
            {
                // Equal Ids are rejected, 0 included. A second conversion with Id 0 is therefore
                // accepted only when the first one was given a nonzero Id below.
                if (trans.Id == conversion.Id)
                {
                    ParameterInfo[] parameter = MethodBase.GetCurrentMethod().GetParameters();
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, parameter[0].Name);
                }

                ids.Add(trans.Id);
            }

            this.dataConversionList.Add(conversion);

            // Id 0 means that an Id is assigned here. IdManager receives the ids in use, for
            // example {1, 2, 5}. The entry is already in the list when its Id changes.
            if (conversion.Id == 0)
            {
                conversion.Id = IdManager.GetAvailableId(ids);
            }
        }

        /// <summary>
        /// Adds the data logger. <para />
        /// </summary>
        /// <param name="dataLogger">The data logger.</param>
        /// <exception cref="ArgumentException">Data logger list already contains similar data logger.</exception>
        /// <exception cref="ArgumentNullException">Argument data logger is null.</exception>
        public void AddDataLogger(IDataLogger dataLogger)
        {
            if (dataLogger == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            foreach (var logger in this.dataLoggerList)
            {
                // Loggers are unique by SerNo, not by reference.
                if (logger.SerNo == dataLogger.SerNo)
                {
                    ParameterInfo[] parameter = MethodBase.GetCurrentMethod().GetParameters();
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, parameter[0].Name);
                }
            }

            this.dataLoggerList.Add(dataLogger);
            // The back-reference is set only after the logger is in the list, so a rejected logger
            // keeps its old Project.
            dataLogger.Project = this;
        }

        /// <summary>
        /// Adds the transport config. <para />
        /// 
        /// Will Id of argument transport configuration: Should be unsigned integer in the range from 1 to 255. If the Id is 0 and another transport configuration has the Id 0 too, 
        /// the Id will replaced by next available Id in the range from 1 through 255. <para />
        /// </summary>
        /// <param name="transport">The transport.</param>
        /// <exception cref="ArgumentException">Transport configuration list already contains similar transport configuration.</exception>
        /// <exception cref="ArgumentNullException">Argument transport configuration is null.</exception>
        public void AddTransportConfiguration(TransportConfiguration transport)
        {
            if (transport == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            var ids = new System.Collections.Generic.List<uint>();
            foreach (var trans in transportConfigurations)
            {
                // Same Id rules as AddDataConversion: equal Ids are rejected, 0 included, and Id 0
                // is replaced after the add.
                if (trans.Id == transport.Id)
                {
                    ParameterInfo[] parameter = MethodBase.GetCurrentMethod().GetParameters();
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, parameter[0].Name);
                }

                ids.Add(trans.Id);
            }

            this.transportConfigurations.Add(transport);

            if (transport.Id == 0)
            {
                transport.Id = IdManager.GetAvailableId(ids);
            }
        }

        /// <summary>
        /// Removes the specified data conversion. <para />
        /// </summary>
        /// <param name="conversion">Data conversion.</param>
        /// <returns>True, when data conversion is in conversion list and could be removed.</returns>
        /// <exception cref="ArgumentNullException">Value is null.</exception>
        public bool RemoveDataConversion(Conversion conversion)
        {
            if (conversion == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Returns false when the conversion is not in the list. ActiveConversion is not
            // changed here.
            return this.dataConversionList.Remove(conversion);
        }

        /// <summary>
        /// Removes the specified datalogger. <para />
        /// </summary>
        /// <param name="dataLogger">Data logger.</param>
        /// <returns>True, when datalogger is in data logger list and could be removed.</returns>
        /// <exception cref="ArgumentNullException">Value is null.</exception>
        public bool RemoveDataLogger(IDataLogger dataLogger)
        {
            if (dataLogger == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Removal matches with Equals, not by SerNo, and returns false when the logger is
            // absent.
            return this.dataLoggerList.Remove(dataLogger);
        }

        /// <summary>
        /// Removes the specified transport configuration. <para />
        /// </summary>
        /// <param name="transport">The transport configuration.</param>
        /// <returns>True, when transport configuration is in transport configuration list and could be removed.</returns>
        /// <exception cref="ArgumentNullException">Value is null.</exception>
        public bool RemoveTransportConfiguration(TransportConfiguration transport)
        {
            if (transport == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            return this.transportConfigurations.Remove(transport);
        }

        #endregion
    }
}
