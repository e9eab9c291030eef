namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using DE.Velmerix.UniConf.Base.Basics.Exceptions;
    using DE.Velmerix.UniConf.Base.Storage;

    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Reflection;

    /// <summary>The protocol device.</summary>
    public abstract class ProtocolDevice : AbstractDevice, ITriggerable
    {
        private ushort lifeGuarding;
        private string shortName;

        /// <summary>Initializes a new instance of the <see cref="ProtocolDevice"/> class.</summary>
        protected ProtocolDevice()
        {
            this.shortName = string.Empty;
        }

        /// <summary>Gets or sets a value indicating whether active after k 15 off.</summary>
        /// <value>The active after k 15 off.</value>
        public bool ActiveAfterK15Off { get; set; }

        /// <summary>Gets or sets the block.</summary>
        /// <value>The block.</value>
        public BlockRead Block { get; set; }

        /// <summary>Gets or sets the daq.</summary>
        /// <value>The daq.</value>
        public DaqProcessor Daq { get; set; }

        /// <summary>Gets or sets the life guarding.</summary>
        /// <value>The life guarding.</value>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        public ushort LifeGuarding
        {
            get
            {
                return this.lifeGuarding;
            }

            set
            {
                // Zero is accepted on its own; any other value must lie in 500 to 65000 inclusive,
                // so 499 throws and 500 passes.
                if (value != 0)
                {
                    if (value < 500 || value > 65000)
                    {
                        throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod());
                    }
                }

                this.lifeGuarding = value;
            }
        }

        /// <summary>Gets or sets the module.</summary>
        /// <value>The module.</value>
        public Module Module { get; set; }

        /// <summary>Gets or sets the name.</summary>
        /// <value>The name.</value>
        public override string Name
        {
            get
            {
                return base.Name;
            }

            // The first non-empty name also becomes the short name, but only while no short name
            // exists; later renames leave it unchanged.
            set
            {
                base.Name = value;
                if (!string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(this.shortName))
                    {
                        try
                        {
                            this.ShortName = value;
                        }
                        catch (ArgumentException)
                        {
                            // A name with characters not allowed in file names is still accepted;
                            // the short name then stays empty instead of the name setter throwing.
                            this.shortName = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>Gets or sets the protocol.</summary>
        /// <value>The protocol.</value>
        public ProtocolLayer Protocol { get; set; }

        /// <summary>Gets the signals.</summary>
        /// <value>The signals.</value>
        public override Collection<ISignal> Signals
        {
            get
            {
                // Signals live on the module, so Module must be set before this is read, and
                // devices sharing a module share one list.
                return this.Module.Signals;
            }
        }

        /// <summary>Gets or sets the short name.</summary>
        /// <value>The short name.</value>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
            Justification = "Reviewed. Suppression is OK here.")]
        public string ShortName
        {
            get
            {
                return this.shortName;
            }

            set
            {
                // The short name must be usable as a file name; any character from
                // Path.GetInvalidFileNameChars throws an ArgumentException.
                if (value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod(), Resources.InvalidFileName);
                }

                this.shortName = value;
            }
        }

        /// <summary>Gets or sets the source.</summary>
        /// <value>The source.</value>
        public override ISignalSource Source
        {
            get
            {
                // Stored on the module, so every device using the same module sees the same
                // source.
                return this.Module.SignalSource;
            }

            set
            {
                this.Module.SignalSource = value;
            }
        }

        /// <summary>Gets or sets the transport.</summary>
        /// <value>The transport.</value>
        public virtual TransportLayer Transport { get; set; }

        /// <summary>Gets or sets the trigger.</summary>
        /// <value>The trigger.</value>
        public ITrigger Trigger { get; set; }

        /// <summary>Adds the signal.</summary>
        /// <param name="signal">The signal.</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "4",
            Justification = "Reviewed. Suppression is OK here.")]
        public override void AddSignal(ISignal signal)
        {
            // A signal already present in the module's list is ignored, so repeated calls do not
            // add duplicates.
            if (this.Signals.Contains(signal))
            {
                return;
            }

            base.AddSignal(signal);
            Measurement measurement = signal as Measurement;
            if (measurement != null)
            {
                // A measurement added here is moved to this device's module.
                if (measurement.Module != this.Module)
                {
                    measurement.Module = this.Module;
                }
            }
        }

        /// <summary>Copies this instance.</summary>
        /// <returns>The copied device.</returns>
        internal abstract ProtocolDevice Copy();

        /// <summary>Copies the common settings of the source device to the target device.</summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        internal static void Copy(ProtocolDevice source, ProtocolDevice target)
        {
            // Module and Trigger are shared by reference; Daq, Protocol and Transport are not
            // copied here.
            target.ActiveAfterK15Off = source.ActiveAfterK15Off;
            target.Id = source.Id;
            // Goes through the validating setter, so the source value is checked again against 0
            // or 500 to 65000.
            target.LifeGuarding = source.LifeGuarding;
            target.Module = source.Module;
            target.Trigger = source.Trigger;

            if (!string.IsNullOrEmpty(source.Comment))
            {
                target.Comment = string.Copy(source.Comment);
            }

            if (!string.IsNullOrEmpty(source.Name))
            {
                // Goes through the Name setter, so the target also gets this name as its short
                // name if it has none yet.
                target.Name = string.Copy(source.Name);
            }

            if (source.Block != null)
            {
                // Block is deep-copied so edits on the copy do not reach the source.
                target.Block = source.Block.Copy();
            }
        }

        /// <summary>Transfers the settings of the given device to this instance.</summary>
        /// <param name="source">The source.</param>
        internal virtual void Transfer(ProtocolDevice source)
        {
            // Daq, Module, Protocol and Transport must be non-null on both devices; Block is
            // created here on demand.
            this.ActiveAfterK15Off = source.ActiveAfterK15Off;
            if (source.Block != null)
            {
                if (this.Block == null)
                {
                    this.Block = new BlockRead();
                }

                this.Block.Transfer(source.Block);
            }

            this.Daq.Transfer(source.Daq);
            this.LifeGuarding = source.LifeGuarding;
            this.Module.Transfer(source.Module);
            this.Protocol.Transfer(source.Protocol);
            // Goes through the validating setter, so a source short name with invalid file name
            // characters throws.
            this.ShortName = source.ShortName;
            this.Transport.Transfer(source.Transport);
            this.Trigger = source.Trigger;
        }
    }
}
