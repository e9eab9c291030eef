/*
 * Holds a measuring module's devices, signals, memory segments and a map of template devices keyed
 * by protocol type. AddNewDevice looks up the template for the requested interface kind, clones it
 * (or a device the caller passes), attaches a transport that matches the interface, tags the name,
 * and appends the clone to Devices. DefaultDevices must hold a matching key before AddNewDevice is
 * called, or nothing is created. Copy builds a new module from comment, name, copied memory
 * segments and the shared signal source. Transfer merges comment and user-defined memory segments
 * from another module into this one.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>The protocol measuring module.</summary>
    public class Module
    {
        /// <summary>
        /// Keys used in DefaultDevices; AddNewDevice maps every interface kind to one of these two.
        /// </summary>
        internal const string Ccp = "CCP";
        internal const string Xcp = "XCP";

        /// <summary>
        /// Suffixes appended to a new device's Name to mark its transport, e.g. a template named
        /// "ECU" becomes "ECU(CAN)".
        /// </summary>
        private const string ProtocolCan = "(CAN)";
        private const string ProtocolEthernet = "(ETH)";

        /// <summary>Initializes a new instance of the <see cref="Module"/> class.</summary>
        public Module()
        {
            // Every collection and string starts non-null, so callers can add items or compare
            // strings without creating them first.
            this.Comment = string.Empty;
            this.DefaultDevices = new Dictionary<string, ProtocolDevice>();
            this.Devices = new Collection<IMeasureDevice>();
            this.Name = string.Empty;
            this.Signals = new Collection<ISignal>();
            this.Memory = new Collection<MemorySegment>();
        }

        /// <summary>Gets or sets the description.</summary>
        /// <value>The description.</value>
        public string Comment { get; set; }

        /// <summary>Gets the devices.</summary>
        /// <value>The devices.</value>
        public Collection<IMeasureDevice> Devices { get; internal set; }

        /// <summary>Gets a value indicating whether this instance is xcp gateway.</summary>
        public bool IsXcpGateway { get; set; }

        /// <summary>Gets or sets the name.</summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>Gets the memory.</summary>
        /// <value>The memory.</value>
        public Collection<MemorySegment> Memory { get; internal set; }

        /// <summary>Gets the signals.</summary>
        /// <value>The signals.</value>
        public Collection<ISignal> Signals { get; internal set; }

        /// <summary>Gets the signal source.</summary>
        /// <value>The signal source.</value>
        public Storage.ISignalSource SignalSource { get; internal set; }

        /// <summary>
        /// Template devices keyed by Ccp or Xcp; AddNewDevice copies from here and returns null
        /// when the needed key is absent.
        /// </summary>
        internal Dictionary<string, ProtocolDevice> DefaultDevices { get; set; }

        /// <summary>Adds the new device.</summary>
        /// <param name="data">The data.</param>
        /// <returns>the new device.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = @"Reviewed. Suppression is OK here.")]
        public IMeasureDevice AddNewDevice(InterfaceData data)
        {
            // Passing null makes the overload clone the stored template for the interface's
            // protocol type.
            return this.AddNewDevice(data, null);
        }

        /// <summary>Adds the new device.</summary>
        /// <param name="data">The data.</param>
        /// <param name="device">the device.</param>
        /// <returns>the new device.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = @"Reviewed. Suppression is OK here.")]
#pragma warning disable 1591
        public IMeasureDevice AddNewDevice(InterfaceData data, ProtocolDevice device)
        {
            ProtocolDevice newDevice = null;
            ProtocolDevice tmp;

            // Only InterfaceData.Ccp selects the CCP template; every other value, e.g. XcpOnCan or
            // XcpOnUdp, uses the "XCP" key.
            string type = data == InterfaceData.Ccp ? Ccp : Xcp;
            // The key check comes before the caller's device is considered, so a missing template
            // returns null even when a device was passed in.
            if (this.DefaultDevices.ContainsKey(type))
            {
                tmp = this.DefaultDevices[type];
            }
            else
            {
                return null;
            }

            // A caller-supplied device replaces the template as the object to clone; the template
            // itself is left unused.
            if (device != null)
            {
                tmp = device;
            }

            // Cloning leaves the template or passed device unchanged; the transport and name
            // changes below apply only to the copy.
            newDevice = tmp.Copy();
            // XcpOnTcp and XcpOnUdp both get an Ethernet transport and the "(ETH)" suffix; Ccp
            // keeps the copied transport and name; any value not listed also falls through
            // unchanged.
            switch (data)
            {
                case InterfaceData.XcpOnCan:
                    newDevice.Transport = new DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp.XcpOnCan();
                    newDevice.Name += ProtocolCan;
                    break;
                case InterfaceData.XcpOnTcp:
                case InterfaceData.XcpOnUdp:
                    newDevice.Transport = new DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp.XcpOnEthernet();
                    newDevice.Name += ProtocolEthernet;
                    break;
                case InterfaceData.Ccp:
                    break;
            }

            // The device is appended without a duplicate check, so repeated calls add separate
            // copies.
            this.Devices.Add(newDevice);
            return newDevice;
        }
#pragma warning restore 1591

        /// <summary>
        /// The copy gets only comment, name, deep-copied memory segments and the same SignalSource
        /// reference; Devices, Signals and DefaultDevices stay empty. The null checks keep the
        /// constructor's empty strings when this module's values are null.
        /// </summary>
        internal Module Copy()
        {
            Module module = new Module();

            if (this.Comment != null)
            {
                module.Comment = this.Comment;
            }

            if (this.Name != null)
            {
                module.Name = this.Name;
            }

            foreach (MemorySegment segment in this.Memory)
            {
                module.Memory.Add(segment.Copy());
            }

            module.SignalSource = this.SignalSource;
            return module;
        }

        /// <summary>
        /// Comment is taken only when this one is empty and the other is not; Name is never
        /// touched. Only user-defined segments are merged, matched with Contains, and the same
        /// instances are added rather than copies.
        /// </summary>
        internal void Transfer(Module module)
        {
            if (string.IsNullOrEmpty(this.Comment) && !string.IsNullOrEmpty(module.Comment))
            {
                this.Comment = module.Comment;
            }

            foreach (MemorySegment segment in module.Memory)
            {
                if (segment.UserDefined)
                {
                    if (!this.Memory.Contains(segment))
                    {
                        this.Memory.Add(segment);
                    }
                }
            }
        }
    }
#pragma warning restore 1591
}
