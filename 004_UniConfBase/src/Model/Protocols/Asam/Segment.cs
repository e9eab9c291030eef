namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>The segment.</summary>
    public class Segment
    {
        /// <summary>Initializes a new instance of the <see cref="Segment"/> class.</summary>
        public Segment()
        {
            // Pages starts as an empty list, never null after construction.
            this.Pages = new List<SegmentPage>();
        }

        /// <summary>Gets or sets the address extension.</summary>
        /// <value>The address extension.</value>
        public byte AddressExtension { get; set; }

        /// <summary>Gets or sets the address mapping.</summary>
        /// <value>The address mapping.</value>
        public AddressMapping AddressMapping { get; set; }

        /// <summary>Gets or sets the checksum.</summary>
        /// <value>The checksum.</value>
        public Checksum Checksum { get; set; }

        /// <summary>Gets or sets the compression.</summary>
        /// <value>The compression.</value>
        public byte Compression { get; set; }

        /// <summary>Gets or sets the encryption.</summary>
        /// <value>The encryption.</value>
        public byte Encryption { get; set; }

        /// <summary>Gets or sets the number.</summary>
        /// <value>The number.</value>
        public byte Number { get; set; }

        /// <summary>Gets the pages.</summary>
        /// <value>The pages.</value>
        public IList<SegmentPage> Pages { get; internal set; }

        /// <summary>Gets the source.</summary>
        /// <value>The source.</value>
        public Segment Source { get; internal set; }
    }
}
