using System;
using System.Collections.ObjectModel;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Storage;

namespace DE.Velmerix.UniConf.Base.Model.Protocols
{
    /// <summary>
    /// <para>
    /// Class represents a common part for all devices used in UniConf application with UcfsDll.
    /// </para>
    /// </summary>
    public class AbstractDevice : IMeasureDevice
    {
        #region attributes

        /// <summary>
        /// Stays null until Comment is first assigned; after any set the getter returns a non-null
        /// string.
        /// </summary>
        private string comment;

        private Collection<Interfaces.IInterface> interfaces;

        private string name;

        /// <summary>
        /// Cache of the distinct series of all signals. Null means not yet built or out of date,
        /// and the next get of Series rebuilds it.
        /// </summary>
        private Collection<ISeries> series;

        private ISignalSource source;

        /// <summary>
        /// The Signals property exposes this same list. Adding or removing through it directly
        /// skips the duplicate check and does not reset the Series cache.
        /// </summary>
        private readonly Collection<ISignal> signals;

        #endregion attributes

        #region constructors

        public AbstractDevice()
                : base()
        {
            this.interfaces = new Collection<Interfaces.IInterface>();

            this.signals = new Collection<ISignal>();

            this.name = string.Empty;

            // Starts at -1 until a caller assigns a bus index.
            this.DeviceBusIdx = -1;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// <inheritdoc cref="IMeasureDevice.Comment"/>
        /// </summary>
        public virtual string Comment
        {
            get => this.comment;

            // Null is stored as an empty string.
            set => this.comment = value ?? string.Empty;
        }

        public virtual Collection<Interfaces.IInterface> Interfaces => this.interfaces;

        public virtual Collection<ISignal> Signals => this.signals;

        /// <summary>
        /// <inheritdoc cref="IMeasureDevice.Id" />
        /// </summary>
        public virtual uint Id { get; set; }

        /// <summary>
        /// <inheritdoc cref="IMeasureDevice.Name" />
        /// </summary>
        public virtual string Name
        {
            get => this.name;

            set => this.name = value ?? string.Empty;
        }

        public int DeviceBusIdx { get; set; }

        public virtual eMeasureBusType BusType
        {
            // Always Unknown here, and the protected setter discards what it is given.
            get => eMeasureBusType.Unknown;

            protected set
            {
            }
        }

        /// <summary>
        /// <inheritdoc cref="IMeasureDevice.Series" />
        /// </summary>
        public virtual Collection<ISeries> Series
        {
            get
            {
                // Built on first access and again after AddSignal or RemoveSignal. A series shared
                // by several signals is listed once, in signal order. Example: signals A{s1,s2}
                // and B{s2,s3} give [s1,s2,s3].
                if (this.series == null)
                {
                    this.series = new Collection<ISeries>();

                    foreach (var signal in this.signals)
                    {
                        foreach (ISeries setter in signal.Series)
                        {
                            if (!this.series.Contains(setter))
                            {
                                this.series.Add(setter);
                            }
                        }
                    }
                }

                return this.series;
            }
        }

        public virtual ISignalSource Source
        {
            get => this.source;

            set
            {
                // Null is rejected with ArgumentNullException and the previous source is kept.
                // Before the first set the getter returns null.
                if (value != null)
                {
                    this.source = value;
                }
                else
                {
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        public LoggerInterface SeparateInterface { get; set; }

        #endregion properties

        #region methods

        /// <summary>
        /// <inheritdoc cref="IMeasureDevice.AddInterface(DE.Velmerix.UniConf.Base.Interfaces.IInterface)" />
        /// </summary>
        public virtual void AddInterface(Interfaces.IInterface iface)
        {
            if (iface == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Interfaces are unique by Id, not by reference. A different object with an Id already
            // present is rejected with ArgumentException.
            foreach (var testInterface in this.interfaces)
            {
                if (testInterface.Id == iface.Id)
                {
                    ParameterInfo[] infos = MethodBase.GetCurrentMethod().GetParameters();
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, infos[0].Name);
                }
            }

            this.interfaces.Add(iface);
        }

        /// <summary>
        /// <para>
        /// Adds a unique signal to the carrier device. A signal must not be added twice,
        /// otherwise an <see cref="ArgumentException" /> is thrown
        /// </para>
        /// </summary>
        /// <remarks>
        /// Added signals must not be <c>null</c>, otherwise an <see cref="ArgumentNullException"
        /// /> is thrown. <para>
        /// This method invalidates computed values of <see cref="Series"/> which will be
        /// recomputed on the next get.</para>
        /// </remarks>
        /// <param name="signal"><inheritdoc
        /// cref="IMeasureDevice.AddSignal(DE.Velmerix.UniConf.Base.Model.ISignal)" path="//param[@name='signal']/node()" /></param>
        /// <exception cref="ArgumentException">if <paramref name="signal" /> is already present in
        /// this device</exception>
        /// <exception cref="ArgumentNullException">if <paramref name="signal" /> is
        /// <c>null</c></exception>
        public virtual void AddSignal(ISignal signal)
        {
            if (signal == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Signals are unique by reference only, so two distinct signal objects with identical
            // content can both be added.
            foreach (var testSignal in this.Signals)
            {
                if (ReferenceEquals(testSignal, signal))
                {
                    ParameterInfo[] infos = MethodBase.GetCurrentMethod().GetParameters();
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, infos[0].Name);
                }
            }

            this.Signals.Add(signal);

            // Drop the cache so the next get of Series includes the series of the new signal.
            this.series = null;
        }

        /// <summary>
        /// Removes passed <paramref name="iface" /> from device.
        /// </summary>
        /// <inheritdoc cref="AddInterface(Interfaces.IInterface)" />
        /// <param name="iface"><inheritdoc cref="IMeasureDevice.RemoveInterface(DE.Velmerix.UniConf.Base.Interfaces.IInterface)" path="//param[@name='iface']/node()" /></param>
        public virtual bool RemoveInterface(Interfaces.IInterface iface)
        {
            if (iface == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Matching uses the collection's equality, not the Id comparison of AddInterface.
            // Returns false if nothing was removed.
            return this.interfaces.Remove(iface);
        }

        /// <summary>
        /// Removes <paramref name="signal" />
        /// </summary>
        /// <param name="signal">what signal to remove from this device</param>
        /// <remarks>
        /// Removes signal from this device also removes signal from its
        /// <see cref="ISeries.Signals">series</see>. If <paramref name="signal" /> is not found the
        /// method returns <c>false</c>. <para>
        /// This method invalidates computed values of <see cref="Series"/> which will be
        /// recomputed on the next get.</para>
        /// </remarks>
        public virtual bool RemoveSignal(ISignal signal)
        {
            if (signal == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
            }

            // The cache is cleared even when the signal is not found and false is returned.
            this.series = null;

            // remove from this.Signals; no need to remove from CarrierSignal.Series as this is
            // a read only attribute which is computed on demand
            return this.Signals.Remove(signal);
        }

        #endregion methods
    }
}
