/*
 * Holds the XCP DAQ settings on top of the generic DAQ processor and reads address granularity
 * from the linked XCP protocol layer. Add and Remove manage DAQ lists and rasters and reject null.
 * Copy deep-copies the settings, protocol, stimulation and timestamp. Only when a Source is set
 * does it also copy that Source recursively and rebuild the rasters and DAQ lists, linking each
 * list back to the new processor and resolving active rasters by number. Transfer applies only the
 * settings that differ between a given processor and its own Source.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    using DE.Velmerix.UniConf.Base.Basics.Exceptions;

    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;

    /// <summary>The XCP daq.</summary>
    public class XcpDaq : DaqProcessor
    {
        /// <summary>
        /// Entry size granularity starts at 1 byte unless copied or transferred otherwise.
        /// </summary>
        private const byte DefaultGranularity = 1;
        /// <summary>
        /// Null after the protected constructor until Copy or the Protocol setter assigns it;
        /// AddressGranularity reads through it.
        /// </summary>
        private XcpProtocolLayer protocol;
        private OptimisationType optimisation;

        /// <summary>Initializes a new instance of the <see cref="XcpDaq"/> class.</summary>
        /// <param name="protocol">The protocol.</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "Reviewed. Suppression is OK here.")]
        public XcpDaq(XcpProtocolLayer protocol)
            : this()
        {
            this.protocol = protocol;
        }

        /// <summary>Initializes a new instance of the <see cref="XcpDaq"/> class.</summary>
        protected XcpDaq()
        {
            // Both constructors run this, so the granularity default is set on every instance.
            this.EntrySizeGranularity = DefaultGranularity;
        }

        /// <summary>Gets the address granularity.</summary>
        /// <value>The address granularity.</value>
        public override byte AddressGranularity
        {
            get
            {
                // Requires the protocol layer to be set; the value is not stored in this object.
                return this.protocol.AddressGranularity;
            }
        }

        /// <summary>Gets or sets a value indicating whether dynamic.</summary>
        /// <value>The dynamic.</value>
        public bool Dynamic { get; set; }

        /// <summary>Gets or sets the entry size granularity.</summary>
        /// <value>The entry size granularity.</value>
        public byte EntrySizeGranularity { get; set; }

        /// <summary>Gets or sets the identification field.</summary>
        /// <value>The identification field.</value>
        public IdentificationFieldType IdentificationField { get; set; }

        /// <summary>Gets or sets the max DAQ.</summary>
        /// <value>The max DAQ.</value>
        public uint MaxDaq { get; set; }

        /// <summary>Gets or sets the max event channels.</summary>
        /// <value>The max event channels.</value>
        public uint MaxEventChannels { get; set; }

        /// <summary>Gets or sets the min DAQ.</summary>
        /// <value>The min DAQ.</value>
        public byte MinDaq { get; set; }

        /// <summary>Gets or sets the optimisation type.</summary>
        /// <value>The optimisation type.</value>
        public OptimisationType Optimisation
        {
            get
            {
                return this.optimisation;
            }

            set
            {
                // The value is stored before the lists are told, so SetDaq on each list sees the
                // new setting.
                this.optimisation = value;
                if (this.DaqLists != null)
                {
                    // Entries that are not XcpDaqList are skipped by the null-conditional call.
                    foreach (DaqList daqList in this.DaqLists)
                    {
                        (daqList as XcpDaqList)?.SetDaq(this);
                    }
                }
            }
        }

        /// <summary>Gets or sets the overload indication.</summary>
        /// <value>The overload indication.</value>
        public OverloadIndicationType OverloadIndication { get; set; }

        /// <summary>Gets or sets a value indicating whether pid off supported.</summary>
        /// <value>The pid off supported.</value>
        public bool PidOffSupported { get; set; }

        /// <summary>Gets or sets a value indicating whether prescaler supported.</summary>
        /// <value>The prescaler supported.</value>
        public bool PrescalerSupported { get; set; }

        /// <summary>Gets or sets the stimulation.</summary>
        /// <value>The stimulation.</value>
        public XcpStimulation Stimulation { get; set; }

        /// <summary>Gets or sets the timestamp.</summary>
        /// <value>The timestamp.</value>
        public XcpTimestamp Timestamp { get; set; }

        /// <summary>Gets or sets the protocol.</summary>
        /// <value>The protocol.</value>
        internal XcpProtocolLayer Protocol
        {
            get
            {
                return this.protocol;
            }

            set
            {
                this.protocol = value;
            }
        }

        /// <summary>Adds the specified Xcp DAQ list.</summary>
        /// <param name="daqList">The DAQ list.</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "Reviewed. Suppression is OK here.")]
        public void Add(XcpDaqList daqList)
        {
            // Null is rejected with an ArgumentNullException before the list is touched;
            // duplicates are not checked.
            if (daqList == null)
            {
                throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod());
            }

            this.DaqLists.Add(daqList);
        }

        /// <summary>Adds the specified raster.</summary>
        /// <param name="raster">The raster.</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "Reviewed. Suppression is OK here.")]
        public void Add(XcpRaster raster)
        {
            // Same null rule as for DAQ lists; the raster is appended at the end.
            if (raster == null)
            {
                throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod());
            }

            this.Rasters.Add(raster);
        }

        /// <summary>Removes the specified Xcp DAQ list.</summary>
        /// <param name="daqList">The DAQ list.</param>
        /// <returns>true if item is successfully removed; otherwise, false.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "Reviewed. Suppression is OK here.")]
        public bool Remove(XcpDaqList daqList)
        {
            // Returns false when the list was not present; null throws instead of returning false.
            if (daqList == null)
            {
                throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod());
            }

            return this.DaqLists.Remove(daqList);
        }

        /// <summary>Removes the specified raster.</summary>
        /// <param name="raster">The raster.</param>
        /// <returns>true if item is successfully removed; otherwise, false.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "Reviewed. Suppression is OK here.")]
        public bool Remove(XcpRaster raster)
        {
            // Returns false when the raster was not present; null throws.
            if (raster == null)
            {
                throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod());
            }

            return this.Rasters.Remove(raster);
        }

        /// <summary>
        /// Built with the protected constructor, so Protocol stays null unless the source has one.
        /// </summary>
        internal static DaqProcessor Copy(XcpDaq daq)
        {
            XcpDaq xcpDaq = new XcpDaq();
            Copy(daq, xcpDaq);
            return xcpDaq;
        }

        internal static void Copy(XcpDaq source, XcpDaq target)
        {
            // Base processor state is copied first and the XCP-specific fields after it.
            DaqProcessor.Copy(source, target);
            target.Dynamic = source.Dynamic;
            target.EntrySizeGranularity = source.EntrySizeGranularity;
            target.IdentificationField = source.IdentificationField;
            target.MaxDaq = source.MaxDaq;
            target.MaxEventChannels = source.MaxEventChannels;
            target.MaxOdtEntrySize = source.MaxOdtEntrySize;
            target.MinDaq = source.MinDaq;
            // This setter calls SetDaq on the lists already in target.DaqLists; lists added
            // further down are linked through the Daq assignment instead.
            target.Optimisation = source.Optimisation;
            target.OverloadIndication = source.OverloadIndication;
            target.PidOffSupported = source.PidOffSupported;
            target.PrescalerSupported = source.PrescalerSupported;

            if (source.Protocol != null)
            {
                // The as cast leaves Protocol null if the protocol copy is not an
                // XcpProtocolLayer.
                target.Protocol = source.Protocol.Copy() as XcpProtocolLayer;
            }

            if (source.Stimulation != null)
            {
                target.Stimulation = XcpStimulation.Copy(source.Stimulation);
            }

            if (source.Timestamp != null)
            {
                target.Timestamp = XcpTimestamp.Copy(source.Timestamp);
            }

            // Rasters and DAQ lists are copied here only when the source has a Source; otherwise
            // they are not copied in this block.
            if (source.Source != null)
            {
                // The Source chain is copied recursively, so each level gets its own copy.
                target.Source = Copy(source.Source as XcpDaq);
                foreach (Raster raster in source.Rasters)
                {
                    // Rasters are appended in source order, so a raster keeps its index in the
                    // copy.
                    XcpRaster copiedRaster = XcpRaster.Copy(raster as XcpRaster);
                    target.Rasters.Add(copiedRaster);
                }

                foreach (DaqList daqList in source.DaqLists)
                {
                    XcpDaqList copiedDaqList = XcpDaqList.Copy(daqList as XcpDaqList);
                    // Lists whose copy is null are skipped, so the target can hold fewer lists
                    // than the source.
                    if (copiedDaqList != null)
                    {
                        target.DaqLists.Add(copiedDaqList);
                        // Links the copied list back to the new processor rather than the source.
                        copiedDaqList.Daq = target;
                        if (daqList.ActiveRaster != null)
                        {
                            // The active raster is found by its Number used as an index; for
                            // example, Number 2 selects target.Rasters[2]. This relies on each
                            // raster's Number matching its position in Rasters.
                            copiedDaqList.ActiveRaster = target.Rasters[(int)daqList.ActiveRaster.Number];
                            if (daqList.Source != null && daqList.Source.ActiveRaster != null)
                            {
                                // The Source's active raster is resolved the same way, then the
                                // Source of the raster at that index is taken.
                                copiedDaqList.Source.ActiveRaster = target.Rasters[(int)daqList.Source.ActiveRaster.Number].Source;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Copies this instance.</summary>
        /// <returns>The copied object.</returns>
        internal override DaqProcessor Copy()
        {
            // Calls the static overload, which returns a new XcpDaq.
            return Copy(this);
        }

        /// <summary>Transfers the given daq to this instance.</summary>
        /// <param name="daq">The daq.</param>
        internal override void Transfer(DaqProcessor daq)
        {
            // Any processor that is not an XcpDaq raises an ArgumentException before any state
            // changes.
            XcpDaq xcpDaq = daq as XcpDaq;
            if (xcpDaq == null)
            {
                throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod());
            }

            // Base settings are transferred before the XCP-specific ones.
            base.Transfer(daq);

            // Each field below is copied only if the given processor changed it from its Source.
            // Example: Source MaxDaq 4 and given MaxDaq 6 sets this.MaxDaq to 6; if both are 4,
            // this keeps its own value.
            XcpDaq source = xcpDaq.Source as XcpDaq;
            if (source.Dynamic != xcpDaq.Dynamic)
            {
                this.Dynamic = xcpDaq.Dynamic;
            }

            if (source.EntrySizeGranularity != xcpDaq.EntrySizeGranularity)
            {
                this.EntrySizeGranularity = xcpDaq.EntrySizeGranularity;
            }

            if (source.IdentificationField != xcpDaq.IdentificationField)
            {
                this.IdentificationField = xcpDaq.IdentificationField;
            }

            if (source.MaxDaq != xcpDaq.MaxDaq)
            {
                this.MaxDaq = xcpDaq.MaxDaq;
            }

            if (source.MaxEventChannels != xcpDaq.MaxEventChannels)
            {
                this.MaxEventChannels = xcpDaq.MaxEventChannels;
            }

            if (source.MinDaq != xcpDaq.MinDaq)
            {
                this.MinDaq = xcpDaq.MinDaq;
            }

            if (source.Optimisation != xcpDaq.Optimisation)
            {
                // Going through the setter also pushes the new optimisation to this processor's
                // DAQ lists.
                this.Optimisation = xcpDaq.Optimisation;
            }

            if (source.OverloadIndication != xcpDaq.OverloadIndication)
            {
                this.OverloadIndication = xcpDaq.OverloadIndication;
            }

            if (source.PidOffSupported != xcpDaq.PidOffSupported)
            {
                this.PidOffSupported = xcpDaq.PidOffSupported;
            }

            if (source.PrescalerSupported != xcpDaq.PrescalerSupported)
            {
                this.PrescalerSupported = xcpDaq.PrescalerSupported;
            }

            // Stimulation and timestamp settings are merged only when both sides have them; a
            // missing one on either side is left as it is.
            if (xcpDaq.Stimulation != null && this.Stimulation != null)
            {
                this.Stimulation.Transfer(xcpDaq.Stimulation);
            }

            if (xcpDaq.Timestamp != null && this.Timestamp != null)
            {
                this.Timestamp.Transfer(xcpDaq.Timestamp);
            }
        }
    }
}
