namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>XCp Communication data.</summary>
    public class XcpCommunication
    {
        /// <summary>Initializes a new instance of the <see cref="XcpCommunication"/> class.</summary>
        public XcpCommunication()
        {
        }

        /// <summary>Gets or sets a value indicating whether block mode.</summary>
        /// <value>The block mode.</value>
        public bool BlockMode { get; set; }

        /// <summary>Gets or sets a value indicating whether master block supported.</summary>
        /// <value>The master block supported.</value>
        public bool MasterBlockSupported { get; set; }

        /// <summary>Gets or sets the max block size.</summary>
        /// <value>The max block size.</value>
        public byte MaxBlockSize { get; set; }

        /// <summary>Gets or sets the min separation time.</summary>
        /// <value>The min separation time.</value>
        public byte MinSeparationTime { get; set; }

        /// <summary>Gets or sets the interleaved queue size.</summary>
        /// <value>The interleaved queue size.</value>
        public byte InterleavedQueueSize { get; set; }
        
        /// <summary>Gets or sets a value indicating whether slave block supported.</summary>
        /// <value>The slave block supported.</value>
        public bool SlaveBlockSupported { get; set; }

        /// <summary>Gets the source.</summary>
        /// <value>The source.</value>
        public XcpCommunication Source { get; internal set; }

        /// <summary>
        /// Returns a new instance whose whole Source chain is copied as well.
        /// </summary>
        internal static XcpCommunication Copy(XcpCommunication communication)
        {
            XcpCommunication communication2 = new XcpCommunication();
            Copy(communication, communication2);
            return communication2;
        }

        /// <summary>Copies the specified source.</summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        internal static void Copy(XcpCommunication source, XcpCommunication target)
        {
            target.BlockMode = source.BlockMode;
            target.MasterBlockSupported = source.MasterBlockSupported;
            target.MaxBlockSize = source.MaxBlockSize;
            target.MinSeparationTime = source.MinSeparationTime;
            target.InterleavedQueueSize = source.InterleavedQueueSize;
            target.SlaveBlockSupported = source.SlaveBlockSupported;

            // The baseline chain is copied level by level, so copy and source never share a Source
            // object.
            if (source.Source != null)
            {
                target.Source = Copy(source.Source);
            }
        }

        /// <summary>The transfer.</summary>
        /// <param name="com">The COM.</param>
        internal void Transfer(XcpCommunication com)
        {
            // com.Source must be non-null; only fields changed against it are taken over, e.g.
            // MaxBlockSize 8 in the baseline and 16 in com gives this 16, while 8 in both keeps
            // this value.
            XcpCommunication source = com.Source;
            if (source.BlockMode != com.BlockMode)
            {
                this.BlockMode = com.BlockMode;
            }

            if (source.InterleavedQueueSize != com.InterleavedQueueSize)
            {
                this.InterleavedQueueSize = com.InterleavedQueueSize;
            }

            if (source.MasterBlockSupported != com.MasterBlockSupported)
            {
                this.MasterBlockSupported = com.MasterBlockSupported;
            }

            if (source.MaxBlockSize != com.MaxBlockSize)
            {
                this.MaxBlockSize = com.MaxBlockSize;
            }

            if (source.MinSeparationTime != com.MinSeparationTime)
            {
                this.MinSeparationTime = com.MinSeparationTime;
            }

            if (source.SlaveBlockSupported != com.SlaveBlockSupported)
            {
                this.SlaveBlockSupported = com.SlaveBlockSupported;
            }
        }
    }
}
