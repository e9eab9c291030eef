using System;
using System.Collections.ObjectModel;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{

    /// <summary>
    /// Represents a CCP DAQ list.
    /// </summary>
    public class CcpDaqList : DaqList
    {
        /// <summary>
        /// A CAN frame holds 8 data bytes, and in a CCP DAQ message the first one carries the PID.
        /// That leaves 7 bytes for ODT entries.
        /// </summary>
        public const byte MaxOdtSizeAbs = 7;

        private string displayName;
        private Boolean fromA2L;
        private Collection<CcpRaster> rasters;
        private CcpDaq ccpDaq;

        /// <summary>
        /// Initializes a new <see cref="CcpDaqList"/> instance for a particular
        /// <see cref="CcpDaq"/> instance.
        /// </summary>
        /// <param name="daq">The <see cref="CcpDaq"/> instance to which the DAQ list belongs.</param>
        public CcpDaqList(DaqProcessor daq)
            : this() {
            // The cast throws InvalidCastException for any DaqProcessor that is not a CcpDaq. The
            // typed field is kept alongside base.Daq so that PossibleToAddEntry can read
            // DaqConsistency.
            ccpDaq = (CcpDaq)daq;
            base.Daq = daq;
        }

        internal CcpDaqList(DaqProcessor daq, bool fromA2L, uint length)
            : this(daq) {
            this.fromA2L = fromA2L;
            // The length is truncated to a byte. For example, 300 becomes 44.
            Size = (byte)length;
        }

        /// <summary>
        /// This constructor leaves Daq and ccpDaq unset. Callers must assign Daq before
        /// PossibleToAddEntry is used.
        /// </summary>
        protected CcpDaqList() {
            rasters = new Collection<CcpRaster>();
            AsynchronousAcquisition = true;
            Device = null;
            Transport = new DaqListCanSettings();
            MaxOdtEntries = MaxOdtSizeAbs; // Maximum in CCP
        }

        /// <summary>
        /// Gets or sets a value indicating if asynchronous aquisition is enabled.
        /// <c>true</c> if asynchronous aquisition is enabled; otherwise, <c>false</c>.
        /// </summary>
        public Boolean AsynchronousAcquisition { get; set; }

        /// <summary>
        /// Gets or sets the CCP display name for the DAQ list.
        /// </summary>
        public string DisplayName {
            get { return displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// Gets a collection of all <see cref="CcpRaster"/>s that are associated with
        /// the <see cref="CcpDaqList"/>.
        /// </summary>
        public Collection<CcpRaster> Rasters {
            get { return rasters; }
        }

        internal CcpDevice Device { get; set; }

        /// <summary>
        /// This property is part of the Object Model that a tool is allowed to use
        /// and to add measurements. When the CAN Calibration Protocol is the
        /// measurement protocol the property is of the type <see cref="CcpDaq"/>.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// <para>Thrown when the specified <see cref="DaqProcessor"/> is <c>null</c>.</para>
        /// </exception>
        public override DaqProcessor Daq {
            get {
                return base.Daq;
            }
            set {
                if (value == null) {
                    throw DE.Velmerix.UniConf.Base.Basics.Exceptions.ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod(), 0);
                }
                // The null check runs before the cast, so null gives ArgumentNullException rather
                // than a NullReferenceException later.
                ccpDaq = (CcpDaq)value;
                base.Daq = value;
            }
        }

        /// <summary>
        /// Adds a raster to the current DAQ list.
        /// </summary>
        /// <param name="raster">
        /// The raster to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The exception that is thrown when an object is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The exception that is thrown when a method call is invalid for the object's
        /// current state.
        /// </exception>
        public void AddRaster(CcpRaster raster) {
            if (raster == null) {
                throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().GetParameters()[0].Name,
                    Resources.ArgumentNullException);
            }
            // Duplicates are detected by Number, so two distinct raster objects with equal numbers
            // cannot both be added.
            foreach (CcpRaster obj in rasters) {
                if (obj.Number == raster.Number) {
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, System.Reflection.MethodBase.GetCurrentMethod().GetParameters()[0].Name);
                }
            }
            this.rasters.Add(raster);
        }

        /// <summary>
        /// Creates a new instance of the <see cref= "CcpDaqList"/> class that is a
        /// copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new instance of the <see cref="CcpDaqList"/> class that is a copy of this
        /// instance.
        /// </returns>
        public override DaqList Copy() {
            return Copy(this);
        }

        /// <summary>
        /// Gets the size of a specified ODT.
        /// </summary>
        /// <param name="index">
        /// The index of the ODT.
        /// </param>
        /// <returns>
        /// The size of the ODT.
        /// </returns>
        public override uint GetOdtSize(int index) {
            // Every ODT reports the CCP maximum regardless of index.
            return MaxOdtSizeAbs;
        }

        /// <summary>
        /// Checks if it is possible to add a specified entry to the specified ODT.
        /// </summary>
        /// <param name="odt">
        /// The odt to which the entry will be tried to add.
        /// </param>
        /// <param name="address">
        /// The address of the entry.
        /// </param>
        /// <param name="length">
        /// The size of the entry.
        /// </param>
        /// <param name="addrExt">
        /// The address extension of the entry.
        /// </param>
        /// <returns>
        /// <c>true</c> if it is possible to add the entry; otherwise, <c>false</c>.
        /// </returns>
        public override bool PossibleToAddEntry(Odt odt, uint address, uint length, byte addrExt) {
            // With DAQ-level extensions all entries must match the list's extension, and with
            // ODT-level ones they must match the ODT's. Any other setting imposes no constraint.
            byte? daqOdtAddressExtension = null;
            if (Daq.AddressExtension == AddressExtensionType.Daq) {
                daqOdtAddressExtension = AddressExtension;
            } 
			else if (Daq.AddressExtension == AddressExtensionType.Odt) {
                daqOdtAddressExtension = odt.AddressExtension;
            }
            if (daqOdtAddressExtension.HasValue && daqOdtAddressExtension.Value != addrExt) {
                return false;
            }
            // With consistency on, any ODT with at least one free byte accepts the entry whatever
            // its length. For example, with Remaining 2 and length 4 the result is true here and
            // false below.
            if (ccpDaq.DaqConsistency) {
                return odt.Remaining != 0;
            }
            return odt.Remaining >= length;
        }

        /// <summary>
        /// Removes a raster from the current DAQ list.
        /// </summary>
        /// <param name="raster">
        /// The raster to be removed.
        /// </param>
        /// <returns>
        /// <c>true</c> if the raster is successfully removed; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The exception that is thrown when an object is <c>null</c>.
        /// </exception>
        public bool RemoveRaster(CcpRaster raster) {
            if (raster == null) {
                throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().GetParameters()[0].Name,
                    Resources.ArgumentNullException);
            }
            // This returns false when the raster is not in the list. Collection.Remove compares
            // with Equals.
            return rasters.Remove(raster);
        }

        internal static CcpDaqList Copy(CcpDaqList daqList) {
            CcpDaqList clone = new CcpDaqList();
            Copy(daqList, clone);
            return clone;
        }

        /// <summary>
        /// Transport, Source and ODTs are copied deeply here. Rasters, ActiveRaster, Daq and Device
        /// are not; CcpDaq.Copy and CcpDevice.Copy relink them afterwards.
        /// </summary>
        internal static void Copy(CcpDaqList source, CcpDaqList target) {
            DaqList.Copy(source, target);
            target.AsynchronousAcquisition = source.AsynchronousAcquisition;
            // Name must not be null here, because String.Copy throws ArgumentNullException for
            // null.
            target.Name = String.Copy(source.Name);
            if (source.DisplayName != null) {
                target.DisplayName = String.Copy(source.DisplayName);
            }
            if (source.Transport != null) {
                target.Transport = source.Transport.Copy();
            }
            if (source.Source != null) {
                target.Source = Copy(source.Source as CcpDaqList);
            }
            foreach (Odt odt in source.Odts) {
                if (odt != null) {
                    Odt copiedOdt = Odt.Copy(odt);
                    target.Odts.Add(copiedOdt);
                }
            }
            target.fromA2L = source.fromA2L;
        }

        /// <summary>
        /// This copy carries no ODTs, rasters, Source, Daq or Device. Transport is always a fresh
        /// DaqListCanSettings, which stays at its defaults when the source transport is not a
        /// DaqListCanSettings.
        /// </summary>
        internal static CcpDaqList SimpleCopy(CcpDaqList daqList) {
            CcpDaqList clone = new CcpDaqList();
            clone.AsynchronousAcquisition = daqList.AsynchronousAcquisition;
            clone.DisplayName = daqList.DisplayName;
            clone.FirstPid = daqList.FirstPid;
            clone.Size = daqList.Size;
            clone.Name = daqList.Name;
            clone.Number = daqList.Number;
            clone.Prescaler = daqList.Prescaler;
            DaqListCanSettings canSettings = new DaqListCanSettings();
            DaqListCanSettings source = daqList.Transport as DaqListCanSettings;
            if (source != null) {
                canSettings.CanId = source.CanId;
                canSettings.DefaultCanId = source.DefaultCanId;
                canSettings.VariableCanId = source.VariableCanId;
            }
            clone.Transport = canSettings;
            return clone;
        }

        internal override void Transfer(DaqList source) {

            CcpDaqList ccpDaqList = source as CcpDaqList;
            if (ccpDaqList == null) {
                throw DE.Velmerix.UniConf.Base.Basics.Exceptions.ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
            }
            base.Transfer(source);
            CcpDaqList sourceCcpDaqList = ccpDaqList.Source as CcpDaqList;
            // DisplayName is taken only when the incoming list changed it relative to its Source.
            // AsynchronousAcquisition is always overwritten.
            if (sourceCcpDaqList.DisplayName != ccpDaqList.DisplayName) {
                DisplayName = ccpDaqList.DisplayName;
            }
            AsynchronousAcquisition = ccpDaqList.AsynchronousAcquisition;
        }
    }
}
