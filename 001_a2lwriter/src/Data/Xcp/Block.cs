namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// Represents the BLOCK value of an XCP_on_TCP configuration.
    /// </summary>
    public class Block : CommunicationMode
    {
        #region Constructor
        /// <summary>
        /// Initializes an instance of the class.
        /// </summary>
        internal Block()
        {
        }
        #endregion //Constructor

        #region Properties
        #region Interface
        /// <summary>
        /// Gets the master block mode description.
        /// </summary>
        public MasterBlock MasterBlockMode
        {
            // Null unless set; master block mode has no default description.
            get;
            set;
        }


        /// <summary>
        /// Gets a value indicating whether slave block mode is supported.
        /// </summary>
        /// <value>
        /// True = Slave Block Mode is used, False = Slave Block Mode is not supported.
        /// </value>
        public bool SlaveBlockModeSupported
        {
            // Defaults to false, so slave block mode counts as unsupported until it is set.
            get;
            set;
        }
        #endregion //Interface
        #endregion //Properties
    }
} // end of namespace DE.Velmerix.Parser.A2L.Data.Xcp
