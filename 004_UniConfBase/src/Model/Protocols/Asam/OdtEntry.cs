namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using System.Collections.Generic;

    /// <summary>The ODT entry.</summary>
    public class OdtEntry
    {
        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="OdtEntry"/> class.</summary>
        public OdtEntry()
        {
            // Variables starts empty; an entry stays invisible to Odt.Entries and Odt.Elements
            // until a measurement is added.
            this.Variables = new List<Measurement>();
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the address.</summary>
        /// <value>The address.</value>
        internal uint Address { get; set; }

        /// <summary>Gets or sets the address extension.</summary>
        /// <value>The address extension.</value>
        internal byte AddressExtension { get; set; }

        /// <summary>Gets or sets the size.</summary>
        /// <value>The size.</value>
        internal uint Size { get; set; }

        /// <summary>Gets the variables.</summary>
        /// <value>The variables.</value>
        internal IList<Measurement> Variables { get; private set; }

        #endregion
    }
}
