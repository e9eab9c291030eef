using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Basics;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    /// <summary>
    /// This is the common base class of all concrete logger types.
    /// </summary>
    abstract public class AbstractLogger : IDataLogger
    {
        #region Fields (5) 
        /// <summary>
        /// Maximum number of available output digital Inputs.
        /// </summary>
        private const uint OutMaxNumber = 5;
        /// <summary>
        /// The recording configuration that is to be downloaded.
        /// </summary>
        private RecordingConfiguration configuration;
        /// <summary>
        /// The conversion method to be used with this logger.
        /// </summary>
        private Conversion conversion;
        /// <summary>
        /// Describes the firmware component.
        /// </summary>
        private VelmerixVersion firmware;
        /// <summary>
        /// The logger's phone number
        /// </summary>
        private string phoneNumber;
        /// <summary>
        /// The project this logger belongs to.
        /// </summary>
        private Project project;
        /// <summary>
        /// The logger's serial number.
        /// </summary>
        private string serNo;
        /// <summary>
        /// The set of transport configurations to be downloaded.
        /// </summary>
        private TransportConfiguration transport;
        /// <summary>
        /// The vehicle identifier number for telemetry purpose.
        /// </summary>
        private string vin;
        /// <summary>
        /// Array to hold the interface, number needed for assignment of channels
        /// </summary>
        private DigitalIO[] outSet;
        /// <summary>
        /// Maximum number of configured channels.
        /// </summary>
        private uint maxChannels = 2047;
        #endregion  Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractLogger"/> class. 
        /// </summary>
        protected AbstractLogger()
        {
            // All string fields start empty, and their setters reject null, so the getters never
            // return null. SerNo starts empty and is not padded until it is assigned.
            phoneNumber = string.Empty;
            serNo = string.Empty;
            vin = string.Empty;
            // Firmware starts non-null and its setter refuses null, so it is never null.
            firmware = new VelmerixVersion();
            FormatVersion = new VelmerixVersion();
        }

        #endregion Constructors 

        #region Properties (22) 

        /// <summary>
        /// Gets or sets the recording configuration that is to be downloaded.
        /// </summary>
        public virtual RecordingConfiguration Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;
            }
        }

        /// <summary>
        /// Sets the configuration without dependence checks.
        /// </summary>
        /// <remarks>Do not use unless you are sure what you are doing.</remarks>
        public RecordingConfiguration Configuration_NoCheck
        {
            // This writes the field directly and bypasses the virtual Configuration setter, so any
            // checks added in an override do not run.
            set { configuration = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all existing data is to be deleted before the download.
        /// </summary>
        public virtual bool DeleteData { get; set; }

        /// <summary>
        /// Gets or sets the firmware version assigned to this logger.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">set value is null</exception>
        public virtual VelmerixVersion Firmware
        {
            get { return firmware; }
            set
            {
                if (value != null)
                {
                    firmware = value;
                }
                else
                {
                    throw new System.ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Maximum total numbers of configured channels (processor load reduction).
        /// </summary>
        public uint MaxChannels
        {
            get { return maxChannels; }
            // The default is 2047. CheckConfiguration compares the number of Channel signals
            // against this value.
            set { maxChannels = value; }
        }

        /// <summary>
        /// Gets or sets the API level supported by this logger
        /// </summary>
        public virtual int ApiLevel { get; set; }

        /// <summary>
        /// Gets the logger's data format version.
        /// </summary>
        public VelmerixVersion FormatVersion { get; protected set; }

        /// <summary>
        /// Gets or sets the project this logger belongs to.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">set value is null</exception>
        public Project Project
        {
            get { return project; }
            set
            {
                if (value != null)
                {
                    project = value;
                }
                else
                {
                    throw new System.ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Gets or sets the logger's serial number.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">set value is null</exception>
        public string SerNo
        {
            get { return serNo; }
            set
            {
                if (value != null)
                {
                    // Left-pads with '0' to 11 characters. For example, "12345" becomes
                    // "00000012345" and "" becomes "00000000000". Values of 11 or more characters
                    // are stored unchanged and are never truncated.
                    serNo = string.Empty;
                    int i = value.Length; // less than eleven char?
                    if (i < 11)
                    {
                        for (int l = 0; l < 11 - i; l++)
                        {
                            serNo += "0"; // padding with 'null'
                        }
                    }
                    serNo += value;
                }
                else
                {
                    throw new System.ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Gets or sets the transport configuration that is meant to be downloaded.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">setting no project attached</exception>
        /// <exception cref="System.ArgumentException">set transport is not part of attached project</exception>
        public TransportConfiguration Transport
        {
            get { return transport; }
            set
            {
                // A project must be attached first. Even assigning null throws while no project is
                // set.
                if (project == null)
                {
                    throw new System.InvalidOperationException(Resources.InvalidOperationExceptionProject);
                }
                // value == nothing okay, otherwise it must belong to project.
                if (value != null && !project.TransportConfigurations.Contains(value))
                {
                    MethodBase args = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new System.ArgumentException(Resources.ArgumentException, args.Name);
                }
                // Null detaches the transport; any other value has already been confirmed to
                // belong to the attached project.
                transport = value;
            }
        }

        /// <summary>
        /// Gets or sets the vehicle identifier number for telemetry purpose.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">set value is null</exception>
        public string Vin
        {
            get { return vin; }
            set
            {
                if (value != null)
                {
                    vin = value;
                }
                else
                {
                    throw new System.ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Gets or sets the logger's phone number
        /// </summary>
        /// <exception cref="System.ArgumentNullException">set value is null</exception>
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                if (value != null)
                {
                    phoneNumber = value;
                }
                else
                {
                    throw new System.ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Gets or sets the assigned conversion method.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">setting no project attached</exception>
        /// <exception cref="System.ArgumentException">assigned conversion method does not belong to attached project</exception>
        public Conversion Conversion
        {
            get { return conversion; }
            set
            {
                // Same ordering rule as Transport: attach the project before assigning or clearing
                // the conversion. Membership is checked against project.DataConversions.
                if (project == null)
                {
                    throw new System.InvalidOperationException(Resources.InvalidOperationExceptionProject);
                }
                if (value != null && !project.DataConversions.Contains(value))
                {
                    MethodBase args = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new System.ArgumentException(Resources.ArgumentException, args.Name);
                }
                conversion = value;
            }
        }

        /// <summary>
        /// Gets or sets the contents of the instrumentation file.
        /// </summary>
        public byte[] Instrumentation { get; set; }

        /// <summary>
        /// Gets or sets the contents of the license file.
        /// </summary>
        public byte[] Licenses { get; set; }
        #endregion Properties 

        #region Methods (3) 

        /// <summary>
        /// Checks the configuration for valid data, dependencies within the configuration itself and to the associated hardware.
        /// </summary>
        /// <returns>True if the configuration is valid, false otherwise.</returns>
        public virtual bool CheckConfiguration()
        {
            // The logger's own configuration wins; the project's configuration is used only when
            // none is set here.
            RecordingConfiguration config = configuration ?? project.Configuration;
            // Having no configuration at all counts as invalid.
            bool result = config != null;
            if (result)
            {
                result = config.Check(); // configuration consistent
            }
            if (result)
            {
                int numberOfChannels = 0;
                // Only Channel signals count toward the limit; other signal types are ignored.
                foreach (ISignal item in config.Signals.Values)
                {
                    if (item is Channel)
                    {
                        // Counting stops at the first channel over the limit, so the count never
                        // exceeds MaxChannels + 1. With 2047, the 2048th channel ends the loop and
                        // the result is false.
                        if (++numberOfChannels > MaxChannels)
                        {
                            break;
                        }
                    }
                }
                // A configuration with no channels passes, even when MaxChannels is 0.
                result = numberOfChannels <= MaxChannels;
            }
            return result;
        }

        /// <summary>
        /// Checks if interface num is already used by other interface.
        /// </summary>
        /// <param name="digitalOut">the Logger interface to check if assigned unique</param>
        /// <returns>true if output is unique so far, false otherwise.</returns>
        protected virtual bool CheckDigitalOut(LoggerInterface digitalOut)
        {
            if (outSet == null)
            {
                // The array is allocated lazily with OutMaxNumber (5) slots. ClearAssociations
                // discards it, so the next call starts with all slots free.
                outSet = new DigitalIO[OutMaxNumber];
            }
            // InterfaceNumber indexes the array directly and must lie in 0 to 4, otherwise array
            // access throws.
            if (outSet[digitalOut.InterfaceNumber] == null)
            {
                // If HWInterface is not a DigitalIO, the slot stays null and the number still
                // counts as free on the next call.
                outSet[digitalOut.InterfaceNumber] = digitalOut.HWInterface as DigitalIO;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears all association infos, i.e. assignment of signals to Ethernet or digital out.
        /// </summary>
        protected virtual void ClearAssociations()
        {
            // Dropping the array frees every digital-out number for a new round of assignments.
            outSet = null;
        }

        /// <summary>
        /// These values have protected setters, so only this class and derived logger types can
        /// assign them, typically in their constructors.
        /// </summary>
        public string F_ART { get; protected set; }

        public int F_TP { get; protected set; }

        public int F_LT { get; protected set; }

        public int F_CG { get; protected set; }

        public int F_NC { get; protected set; }

        public int F_MG { get; protected set; }

        public int F_DI { get; protected set; }

        public int F_DO { get; protected set; }

        public int F_MD { get; protected set; }

        public int F_GP { get; protected set; }

        public int F_GPHZ { get; protected set; }

        public bool F_UPLLIC { get; protected set; }

        #endregion Methods 

    }
}
