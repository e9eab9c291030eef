using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.IO;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Storage.Events;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage {
    /// <summary> 
    /// Provides basic functionality for storages with devices (DBC, LDF, ARXML).   
    /// </summary>
    public abstract class AbstractSignalSource : AbstractStorage, ISignalSource {
        #region fields

        private Collection<IMeasureDevice> devices;
        private string sourceType;
        private Uri current;
        #endregion

        #region constructors

        /// <summary>
        /// sourceType starts empty rather than null, so SourceTypeString does not throw before a
        /// derived constructor sets it.
        /// </summary>
        protected AbstractSignalSource() {
            devices = new Collection<IMeasureDevice>();
            sourceType = string.Empty;
        }

        #endregion

        #region events

        public event EventHandler<DecisionEventArgs> DecisionEvent;
        public event EventHandler<ImportOptionsEventArgs> ImportOptionsEvent;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown when the source was not loaded.</exception>
        public override VelmerixVersion Version {
            // Throws until a version has been assigned, which derived classes do while checking or
            // loading the file.
            get {
                if (base.Version == null) {
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionLoad);
                }
                return base.Version;
            }
            set {
                // A null assignment is ignored, so once set a version can be replaced but never
                // cleared.
                if (value == null) {
                    return;
                }
                base.Version = value;
            }
        }

        /// <summary>Gets the devices.</summary>
        /// <value>The devices.</value>
        public virtual Collection<IMeasureDevice> Devices {
            // Recreated on demand so Devices never returns null.
            get { return devices ?? (devices = new Collection<IMeasureDevice>()); }
        }

        public System.Collections.Generic.IList<IMeasureBus> MeasBusses {
            get { return measBusses ?? (measBusses = new System.Collections.Generic.List<IMeasureBus>()); }
        }
        System.Collections.Generic.IList<IMeasureBus> measBusses;

        /// <summary>
        /// Set if PDUs were found when loading this storage.
        /// </summary>
        public bool HasArPdus { get; set; }

        /// <summary>Gets or sets the identifier.</summary>
        /// <value>The identifier.</value>
        public virtual uint Id { get; set; }

        /// <summary>
        /// Gets the file path of the signal source.
        /// </summary>
        /// <value>The source path.</value>
        public virtual string SourcePath {
            get {
                // Derived from Location, so this throws until a derived class has stored a path
                // after a successful check.
                string storagePath = Location is null ? null : Location.ToString();
                if (storagePath == null) {
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionLoad);
                }
                return storagePath;
            }
            protected set {
                if (value == null) {
                    throw new ArgumentNullException(MethodInfo.GetCurrentMethod().Name,
                                                    Resources.ArgumentNullException);
                }
                // The value is escaped before the check so paths with spaces still count as URIs;
                // only absolute URIs are accepted.
                if (!Uri.IsWellFormedUriString(Uri.EscapeUriString(value), UriKind.Absolute)) {
                    MethodBase methodBase = MethodInfo.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentException, methodBase.Name);
                }
                Location = new Uri(value);
            }
        }

        /// <summary>Gets the type of the source.</summary>
        /// <value>The type of the source.</value>
        public string SourceTypeString {
            get {
                if (sourceType == null) {
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionLoad);
                }
                return sourceType;
            }
            protected set { sourceType = value; }
        }

        public abstract bool UseDeviceInterface { get; }

        #endregion

        protected Uri Current {
            get { return current; }
            set { current = value; }
        }

        #region methods

        /// <summary>
        /// Determines whether this instance can handle handle the specified file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can handle the specified file path; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentException">Thrown when filePath has the wrong format.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when filePath is null.</exception>
        public override bool CanHandle(string filePath) {
            if (filePath == null) {
                MethodBase methodBase = MethodInfo.GetCurrentMethod();
                throw new ArgumentNullException(methodBase.GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            // Relative paths pass this check too; they are resolved against the working directory
            // below.
            if (!Uri.IsWellFormedUriString(Uri.EscapeUriString(filePath), UriKind.RelativeOrAbsolute)) {
                MethodBase methodBase = MethodInfo.GetCurrentMethod();
                throw new ArgumentException(Resources.ArgumentException, methodBase.GetParameters()[0].Name);
            }
            // A path that is not absolute is resolved as Resources.UriFileScheme, then the working
            // directory, a separator and the path, so "a.dbc" points into the current directory.
            if (!Uri.TryCreate(filePath, UriKind.Absolute, out current)) {
                current =
                    new Uri(Resources.UriFileScheme + Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar +
                            filePath);
            }
            if (current == null) {
                MethodBase methodBase = MethodInfo.GetCurrentMethod();
                throw new ArgumentException(Resources.ArgumentException, methodBase.GetParameters()[0].Name);
            }
            // Only syntax is checked here, so every well-formed path yields true; derived classes
            // open the file and must keep Current in step with their own result.
            return true;
        }

        /// <summary>Loads the source.</summary>
        public abstract bool Load();

        /// <summary> Raises the <see cref="DecisionEvent" /> event.</summary>
        /// <param name="e">The <see cref="DecisionEventArgs" /> instance containing the event data.</param>
        protected virtual void OnDecisionEvent(DecisionEventArgs e) {
            // Null event data is dropped rather than passed to subscribers.
            if (e == null) {
                return;
            }
            if (DecisionEvent != null) {
                DecisionEvent(this, e);
            }
        }

        /// <summary> Raises the <see cref="ImportOptionsEvent" /> event.</summary>
        /// <param name="e">The <see cref="ImportOptionsEventArgs" /> instance containing the event data.</param>
        protected virtual void OnImportOptionsEvent(ImportOptionsEventArgs e) {
            // Without subscribers nothing is raised; the caller keeps whatever defaults it put
            // into the arguments.
            if (ImportOptionsEvent == null) {
                return;
            }
            ImportOptionsEvent(this, e);
        }
    }

    #endregion
}
