using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataConversion;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Conversion
    /// </summary>
    /// <remarks>
    ///		<para>
    ///		A conversion specifies the source file (see <see cref="Source"/>), the target files (see <see cref="Targets"/>) as well as the deletion policies for both the
    ///			source and the target containers.
    ///		</para>
    ///	</remarks>
    public class Conversion
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="Conversion"/> class with default values
		/// </summary>
		public Conversion()
		{
			// Created once and never replaced; Targets returns this same instance, so AddTarget
			// and RemoveTarget and callers of Targets all work on one list.
			targets = new Collection<IOutputFormat>();
			// The property is get-only, so this is its only assignment and it is never null
			// afterwards.
			ConversionAutoSplitData = new AutoSplitData();
		}

		/// <summary>
		///		Gets/sets a value indicating how long raw data is to be retained
		/// </summary>
		/// <remarks>
		///		<para>If the container is closed, this property is simply copied and no log is performed.</para><para>If the container is open (is being filled), this property is simply copied and if a raw data log exists, the log time is set to the CleanAgeLimit value.</para>
		/// </remarks>
		/// <seealso cref="CleanAgeLimitLog"/> 
		public uint CleanAgeLimit
		{
			get
			{
				return cleanAgeLimit;
			}

			set
			{
				cleanAgeLimit = value;
			}
		}

		/// <summary>
		///		Gets/sets a value indicating how long the system is to log that data has been deleted from C.F.R.E.S.T
		/// </summary>
        /// <remarks>
        ///		<para>If the container is closed, this property is simply copied and no log is performed.</para><para>If the container is open (is being filled), this property is simply copied and if a raw data log exists, the CleanAgeLimitLog value is set to minimum(LogAgeRaw, CleanAgeLimit.Log).</para>
        /// </remarks>
        /// <seealso cref="CleanAgeLimit"/> 
		public uint CleanAgeLimitLog
		{
			get
			{
				return cleanAgeLimitLog;
			}

			set
			{
				cleanAgeLimitLog = value;
			}
		}

		/// <summary>
		///		Gets/sets a value indicating how long the system is to wait before performing the scheduled activity for removing data from C.F.R.E.S.T
		/// </summary>
        /// <remarks>
        ///		Specifies how long the system is to wait (in seconds) before performing the scheduled action for deleting
        ///			data from C.F.R.E.S.T. In most cases, it is better to start the activity at a later point in time. The
        ///			reason for this is that during a logger run, access to the file not only serves to delete obsolete data but
        ///			also to insert data obtained from a logger run in the container in question.
        ///	<remarks>
		public uint CleanDelay
		{
			get
			{
				return cleanDelay;
			}

			set
			{
				cleanDelay = value;
			}
		}

		/// <summary>
		///		Gets/sets the measurement period after which the obsolete data is deleted (calibration value) from C.F.R.E.S.T
		/// </summary>
		/// <remarks>
        ///		<para>The system executes the clean activity after every nth measurement, n being the value set.</para>
        ///		<para>If the data container is closed (deep idle mode), the activity is delayed by the value specified in the <see cref="CleanDelay"/> field.</para>
        ///	<para>If the data container is open (= exploration mode), the clean activity is executed after every nth measurement, n being the value set (see above).</para>
        ///	</remarks>
		public uint CleanSchedule
		{
			get
			{
				return cleanSchedule;
			}

			set
			{
				cleanSchedule = value;
			}
		}

		/// <summary>
		///		Comment (option: read-only)
		/// </summary>
		public string Comment
		{
			get
			{
				return comment;
			}

			set
			{
                if (value == null)
				{
					// Null is rejected, but the field is not set by the constructor, so Comment
					// still returns null until a value has been assigned.
					throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}

				comment = value;
			}
		}

		/// <summary>
		/// Object resource which specifies the format conversion of the U-code file format
		/// </summary>
		public Uri Converter
		{
			get
			{
				return converter;
			}
			set
			{
				// Null is accepted and clears the converter; only non-null values are checked.
				if (value != null)
				{
					// The scheme is compared with "://" appended, so SchemeDnv must hold the
					// scheme together with the delimiter. The comparison is an exact ordinal
					// string match.
					if (value.Scheme + Uri.SchemeDelimiter != ResConversion.SchemeDnv)
					{
						throw ExceptionRaiser.Argument(MethodInfo.GetCurrentMethod());
					}
				}

				converter = value;
			}
		}

		/// <summary>
		///		Gets/sets an instance owning the data provider default upload target
		/// </summary>
		public IDataStorage DataUpload { get; set; }

        /// <summary>
        ///		Default container for data source
        /// </summary>
        public IDataStorage DefaultTarget { get; set; }

		/// <summary>
		///		DNV U file constants
		/// </summary>
		public DnvEnvironment DnvEnv { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how long the system is to wait before repeating an error-prone, time-consuming download in cases where a microlog error occurs
        /// </summary>
        public uint DownloadDelay
		{
			get
			{
				return downloadDelay;
			}

			set
			{
				downloadDelay = value;
			}
		}

		/// <summary>
		///		Gets/sets a value indicating how often the system is to repeat an error-prone, time-consuming download in cases where a microlog error occurs
		/// </summary>
		public uint DownloadMaxRetries
		{
			get
			{
				return downloadMaxRetries;
			}

			set
			{
				downloadMaxRetries = value;
			}
		}
		/// <summary>
		///		Gets/sets a value indicating the timeout in seconds before starting to process logger data when a download of a corrupt LDF is repeated
		/// </summary>
		public uint DownloadRetrySchedule
		{
			get
			{
				return downloadRetrySchedule;
            }

			set
			{
				downloadRetrySchedule = value;
			}
		}

        /// <summary>
        ///		Measurement period after which a new protocol of transferred data files is made
        /// </summary>
        /// <remarks>
        ///		The system executes a download action after every nth measurement, n being the value set. If the data container is closed (deep idle mode), the activity is delayed by the value specified in the DownloadDelay field.
        ///	</remarks>
		public uint DownloadSchedule
		{
			get
			{
				return downloadSchedule;
			}

			set
			{
				downloadSchedule = value;
			}
		}

		/// <summary>
		///		Gets the unique identifier of this instance (option: read-only)
		/// </summary>
		/// <remarks>
		///		<para>The identifier of a <see cref="Conversion"/> is unique within the same <see cref="LoggerModule"/>
        ///			but does not necessarily has to be unique in the whole system.</para>
        ///	</remarks>
		public uint Id
		{
			get
			{
				return this.id;
			}

            // Only code inside this assembly can assign the identifier; public callers can only
            // read it.
            internal set
			{
				this.id = value;
			}
		}

		/// <summary>
		///		Name of the conversion (option: read-only)
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				if (value == null)
				{
					// Same rule as Comment: null is rejected, but the name is null until first
					// assigned.
					throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}

				name = value;
			}
		}

        /// <summary>
        ///		Gets a list of output formats (formerly known as &quot;target&quot;)
        /// </summary>
        /// <remarks>
        ///		<para>To manipulate the contents of this list and thus the formats, the methods <see cref="AddTarget"/> and <see cref="RemoveTarget"/> are provided.</para>
        ///	</remarks>
        public Collection<IOutputFormat> Targets
		{
			get
			{
				return targets;
			}
        }

        /// <summary>
        /// Gets/sets the proxy used to access a <see cref="DE.Velmerix.UniConf.Base.Storage.IDataStorage"/> endpoint
        /// </summary>
        /// <seealso cref="Source"/>
        /// <seealso cref="Temporary"/> 
        /// <seealso cref="Targets"/>
        public Uri Proxy
		{
			get
			{
				return proxy;
			}
			set
            {
				// Unlike Converter, any URI or null is stored without a check.
				proxy = value;
			}
        }

        /// <summary>
        /// Gets a reference to the storage location of the measurement (data source), for ex. container location
        /// </summary>
        /// <remarks>
        ///		<para>
        ///		See also:
        ///			<see cref="DE.Velmerix.UniConf.Base.Storage.IDataStorage"/>.
        ///		</para>
        /// </remarks>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Storage setter is needed by serializer")]
		public IDataStorage Source
        {
            get
            {
                return source;
            }
            set
            {
                // Null is rejected, but the constructor does not set a source, so the getter
                // returns null on a fresh instance until one is assigned.
                if (value != null)
                {
                    source = value;
                }
                else
                {
                    throw new ArgumentNullException(MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Gets/sets a reference to the temporary storage location used during processing (typically, local)
        /// </summary>
        /// <remarks>
		/// <para>
		///		Note: this property specifies the directory where the temporary container is stored.
		///	</para>
		/// <para>
		///		See also:
		///			<see cref="DE.Velmerix.UniConf.Base.Storage.IDataStorage"/>.
		///	</para>
        /// </remarks>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Storage setter is needed by serializer")]
		public IDataStorage Temporary
        {
            get
            {
                return temporary;
            }
            set
            {
                // Same rule as Source: null is refused here, yet the field starts as null.
                if (value != null)
                {
                    temporary = value;
                }
                else
                {
                    throw new ArgumentNullException(MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Gets a sub-instance used for storing the auto-split settings
        /// </summary>
        public AutoSplitData ConversionAutoSplitData { get; }
	
        /// <summary>
        ///		Adds a target (file format) to the list
        /// </summary>
        /// <param name="target">
        ///		Object to add
        ///	</param>
        /// <exception cref="ArgumentNullException">
        ///		<paramref name="target"/> must not be a null reference
        ///	</exception>
        /// <exception cref="ArgumentException">
        ///		<paramref name="target"/> has already been added
        ///	</exception>
        public void AddTarget(IOutputFormat target)
        {
            if (target == null)
            {
                // The parameter name is read by reflection, so it stays correct if the parameter
                // is renamed.
                throw new ArgumentNullException(MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Duplicates are detected through the element's equality, using a linear scan of the
            // list. An equal but distinct instance is also refused.
            if (targets.Contains(target))
            {
                var parameterInfo = MethodInfo.GetCurrentMethod().GetParameters();
                throw new ArgumentException(Resources.ArgumentExceptionAdd, parameterInfo[0].Name);
            }

            targets.Add(target);
        }

        /// <summary>
        ///		Removes a target (file format) from the list
        /// </summary>
        /// <param name="target">
        ///		Target to remove
        /// </param>
        /// <returns>
        ///     A value indicating whether the target was removed
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		<paramref name="target"/> must not be a null reference
        /// </exception>
        public bool RemoveTarget(IOutputFormat target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // An absent target is not an error; the method returns false and leaves the list
            // unchanged.
            return targets.Remove(target);
        }

        /// <summary>
        /// Collection of target file formats
        /// </summary>
        private readonly Collection<IOutputFormat> targets;

		private uint cleanAgeLimit;

		private uint cleanAgeLimitLog;

		private uint cleanDelay;

		private uint cleanSchedule;

		private string comment;

        private Uri converter;

        private uint downloadDelay;

        private uint downloadMaxRetries;

        private uint downloadRetrySchedule;

        private uint downloadSchedule;

        private uint id;

        private string name;

        private Uri proxy;

        private IDataStorage source;

        private IDataStorage temporary;

	    /// <summary>
	    /// Data struct for auto-split configuration
	    /// </summary>
        public class AutoSplitData
        {
			public AutoSplitData()
			{
				// Get-only list created once here; callers fill and empty it in place.
				LastConfig = new List<AutoSplitInstance>();
			}

            /// <summary>
            /// Gets or sets a value indicating whether automatic file splitting shall be used DNV file conversion tool
            /// </summary>
            public bool DnvAutoSplit { get; set; }

            /// <summary>
            /// Gets or sets the auto-split file size in [MiB] for U files
            /// </summary>
			public int AutoSplitSize { get; set; } = 10;

			/// <summary>
			/// Gets the last request
			/// </summary>
			public List<AutoSplitInstance> LastConfig { get; }
		}

		/// <summary>
		/// Representation of a  auto-split instance
		/// </summary>
		public class AutoSplitInstance
		{
			public AutoSplitInstance()
			{
				// The list must exist before Clear runs, because Clear empties it and would
				// otherwise dereference null.
				Loggers = new List<string>();
                Clear();
			}

			/// <summary>
			/// Resets all values to default
			/// </summary>
			public void Clear()
			{
				// The list is emptied in place rather than replaced, so any reference a caller
				// holds to Loggers sees the reset.
				Loggers.Clear();
				// Strings are reset to empty rather than null, so a fresh or cleared instance
				// never returns null from these properties.
				DirConfiguration = string.Empty;
				DirLogfiles = string.Empty;
				DirWorkplace = string.Empty;
				FileProcessCfg = string.Empty;
				FileRemoteDnv = string.Empty;
				PrimaryUser = string.Empty;
				ServiceName = string.Empty;
				ServiceDisplayName = string.Empty;
				// Zero marks the port as unset after a reset.
				ServicePort = 0;
				ServiceHost = string.Empty;
			}

            /// <summary>
            /// Gets a list of logger names
            /// </summary>
			public List<string> Loggers { get; }

            /// <summary>
            /// Gets or sets the configuration directory
            /// </summary>
			public string DirConfiguration { get; set; }

            /// <summary>
            /// Gets or sets the logfile directory
            /// </summary>
			public string DirLogfiles { get; set; }

            /// <summary>
            /// Gets or sets the workplace directory
            /// </summary>
			public string DirWorkplace { get; set; }

            /// <summary>
            /// Gets or sets the path of the process configuration file
            /// </summary>
			public string FileProcessCfg { get; set; }

            /// <summary>
            /// Gets or sets the path of the remote DNV file
            /// </summary>
			public string FileRemoteDnv { get; set; }

            /// <summary>
            /// Gets or sets the name of the primary user
            /// </summary>
			public string PrimaryUser { get; set; }

            /// <summary>
            /// Gets or sets the name of the service
            /// </summary>
			public string ServiceName { get; set; }

            /// <summary>
            /// Gets or sets the display name of the service
            /// </summary>
			public string ServiceDisplayName { get; set; }

            /// <summary>
            /// Gets or sets the port number of the service
            /// </summary>
			public int ServicePort { get; set; }

            /// <summary>
            /// Gets or sets the hostname of the service
            /// </summary>
			public string ServiceHost { get; set; }
        }
    }
}
