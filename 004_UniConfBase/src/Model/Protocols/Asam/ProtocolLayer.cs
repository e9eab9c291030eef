namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using DE.Velmerix.UniConf.Base.Basics;
    using DE.Velmerix.UniConf.Base.Basics.Exceptions;

    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;

    /// <summary>The protocol layer.</summary>
    public abstract class ProtocolLayer
    {
        /// <summary>
        /// Length is fixed at construction; the number of slots is decided by each subclass.
        /// </summary>
        private uint[] timeouts;

        /// <summary>Initializes a new instance of the <see cref="ProtocolLayer"/> class.</summary>
        /// <param name="sizeTimeouts">The size timeouts.</param>
        protected ProtocolLayer(uint sizeTimeouts)
        {
            // A size of 0 leaves no timeout slots, so every GetTimeout or SetTimeout call throws.
            this.timeouts = new uint[sizeTimeouts];
            this.Version = new VelmerixVersion();
            this.Commands = new Collection<uint>();
            this.Lev1Commands = new Collection<uint>();
            this.SeedKeyA2L = new Collection<string>();
        }

        /// <summary>Gets or sets the byte order.</summary>
        /// <value>The byte order.</value>
        public ByteOrder ByteOrder { get; set; }

        /// <summary>Gets the commands.</summary>
        /// <value>The commands.</value>
        public Collection<uint> Commands { get; internal set; }

        /// <summary>Gets the lev 1 commands.</summary>
        /// <value>The lev 1 commands.</value>
        public Collection<uint> Lev1Commands { get; internal set; }

        /// <summary>Gets or sets the size of the max CTO.</summary>
        /// <value>The size of the max CTO.</value>
        public uint MaxSizeCto { get; set; }

        /// <summary>Gets or sets the size of the max DTO.</summary>
        /// <value>The size of the max DTO.</value>
        public uint MaxSizeDto { get; set; }

        /// <summary>Gets or sets a value indicating whether measurement split allowed.</summary>
        public bool MeasurementSplitAllowed { get; set; }

        /// <summary>Gets or sets the seed key.</summary>
        /// <value>The seed key.</value>
        public Uri SeedKey { get; set; }

        /// <summary>Gets or sets the seed key type.</summary>
        /// <value>The seed key type.</value>
        public int SeedKeyType { get; set; }

        /// <summary>Gets the seed key A 2 l.</summary>
        public Collection<string> SeedKeyA2L { get; internal set; }

        /// <summary>Gets the source.</summary>
        /// <value>The source.</value>
        public ProtocolLayer Source { get; internal set; }

        /// <summary>Gets the timeout count.</summary>
        /// <value>The timeout count.</value>
        public uint TimeoutCount
        {
            get
            {
                uint count = 0;
                if (this.timeouts != null)
                {
                    count = (uint)this.timeouts.Length;
                }

                return count;
            }
        }

        /// <summary>Gets or sets the version.</summary>
        /// <value>The version.</value>
        public VelmerixVersion Version { get; set; }

        /// <summary>Gets the timeout.</summary>
        /// <param name="index">The index.</param>
        /// <returns>The timeout.</returns>
        public uint GetTimeout(int index)
        {
            // Index must be below TimeoutCount; a negative index passes Check and then throws
            // IndexOutOfRangeException from the array.
            this.Check(index);
            return this.timeouts[index];
        }

        /// <summary>Sets the timeout.</summary>
        /// <param name="index">The index.</param>
        /// <param name="timeout">The timeout.</param>
        public void SetTimeout(int index, uint timeout)
        {
            this.Check(index);
            this.timeouts[index] = timeout;
        }

        /// <summary>Copies this instance.</summary>
        /// <returns>The copied protocol layer.</returns>
        internal abstract ProtocolLayer Copy();

        /// <summary>
        /// Copies into an existing target: commands are appended to the lists it already has, and
        /// timeouts are written by index, so the target needs at least as many slots as the source.
        /// </summary>
        internal static void Copy(ProtocolLayer source, ProtocolLayer target)
        {
            target.ByteOrder = source.ByteOrder;
            target.MaxSizeCto = source.MaxSizeCto;
            target.MaxSizeDto = source.MaxSizeDto;
            target.MeasurementSplitAllowed = source.MeasurementSplitAllowed;
            // Version is rebuilt from its string so both layers do not share one instance.
            target.Version = new DE.Velmerix.UniConf.Base.Basics.VelmerixVersion(source.Version.VersionString);

            foreach (uint identifier in source.Commands)
            {
                target.Commands.Add(identifier);
            }

            foreach (uint identifier in source.Lev1Commands)
            {
                target.Lev1Commands.Add(identifier);
            }

            for (uint i = 0; i < source.TimeoutCount; i++)
            {
                target.SetTimeout((int)i, source.GetTimeout((int) i));
            }

            if (source.SeedKey != null)
            {
                // The seed key is re-parsed into a new Uri, and SeedKeyType is copied only
                // together with it.
                target.SeedKey = new Uri(source.SeedKey.ToString(), UriKind.RelativeOrAbsolute);
                target.SeedKeyType = source.SeedKeyType;
            }

            // Collection<T>(IList<T>) wraps the given list without copying it, so changes through
            // either collection show in both.
            target.SeedKeyA2L = new Collection<string>(source.SeedKeyA2L);
        }

        /// <summary>
        /// Takes over only values that differ from protocol.Source, the baseline it was made from;
        /// e.g. MaxSizeDto 8 in both keeps this layer's own value. protocol.Source must be
        /// non-null.
        /// </summary>
        internal virtual void Transfer(ProtocolLayer protocol)
        {
            ProtocolLayer source = protocol.Source;
            if (source.ByteOrder != protocol.ByteOrder)
            {
                this.ByteOrder = protocol.ByteOrder;
            }

            if (source.MaxSizeCto != protocol.MaxSizeCto)
            {
                this.MaxSizeCto = protocol.MaxSizeCto;
            }

            if (source.MaxSizeDto != protocol.MaxSizeDto)
            {
                this.MaxSizeDto = protocol.MaxSizeDto;
            }

            // Uri inequality compares values, so an equal key read into a separate instance is not
            // seen as a change.
            if (source.SeedKey != protocol.SeedKey)
            {
                this.SeedKey = protocol.SeedKey;
            }

            if (source.SeedKeyType != protocol.SeedKeyType)
            {
                this.SeedKeyType = protocol.SeedKeyType;
            }

            // Timeouts are taken over without comparing to the baseline; protocol needs at least
            // as many slots as this layer.
            for (int i = 0; i < this.TimeoutCount; i++)
            {
                this.SetTimeout(i, protocol.GetTimeout(i));
            }
        }

        private void Check(int index)
        {
            if (this.timeouts == null)
            {
                throw ExceptionRaiser.NotSupported();
            }

            // Index 0 is reported as the offending argument.
            if (index >= this.timeouts.Length)
            {
                throw ExceptionRaiser.ArgumentOutOfRange(MethodBase.GetCurrentMethod(), 0);
            }
        }
    }
}
