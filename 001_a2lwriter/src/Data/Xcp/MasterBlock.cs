namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// ASAP2 spec, chapter 'PROTOCOL_LAYER'
    /// </summary>
    public class MasterBlock
    {
        /// <summary>
        /// Both values stay 0 until assigned. For MaxBlockSize, 0 carries the variable length
        /// meaning described below rather than meaning unset.
        /// </summary>
        internal MasterBlock() { }

        #region public properties

        /// <summary>
        /// <para>Specifies the maximum size of a block. The maximum is 255 (0xFF) as 0 is interpreted by the XCP master as a variable length block and then the XCP slave won't stop streaming.</para>
        /// </summary>
        public byte MaxBlockSize { get; set; }

        /// <summary>
        /// <para>Hints the desired minimum separation time. If specifying 0, then no delay is desired between the data blocks.</para>
        /// </summary>
        public uint MinSeparationTime { get; set; }

        #endregion
    }
    
}
