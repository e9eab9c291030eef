namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Identification field types
    /// </summary>
    public enum IdentificationFieldType
    {
        /// <summary>
        /// Meaning that the thge PID field containes an absolute DTO (Demultiplexer to ODT) number
        /// </summary>
        Absolute,
        /// <summary>
        /// Meaning that the PID field content is byte relative to the start DTO (Demultiplexer to ODT) number of the assigend DSO (Demultiplexer Segment) object
        /// </summary>
        RelativeByte,
        /// <summary>
        /// Meaning that the PID field content is word relative to the start DTO (Demultiplexer to ODT) number of the assigend DSO (Demultiplexer Segment) object
        /// </summary>
        RelativeWord,   //!< meaning that the PID field content is word relative to the start DTO number of the assigend DSO (Demultiplexer Segment) object 
        /// <summary>
        ///  meaning that the PID field content is word relative to the start DTO number of the assigend DSO (Demultiplexer Segment) object
        /// </summary>
        RelativeWordAligned
    };
}
