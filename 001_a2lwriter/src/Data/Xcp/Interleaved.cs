namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// ASAP2 spec, chapter 'PROTOCOL_LAYER'
    /// </summary>
    public class Interleaved : CommunicationMode
    {
        /// <summary>
        /// QueueSize stays 0 until it is assigned; the constructor is internal to this assembly.
        /// </summary>
        internal Interleaved() { }

        #region public properties

        /// <summary>
        /// <para>Specifies the maximum number n of packets in the xcxGetCltCmd queue.</para>
        /// <para>If the XCP slave is uploading data and it has m (previously queued) GET commands outstanding, the xcxGetCltCmd routine should, if (m &lt; n) wait for x ms for another command.</para>
        /// </summary>
        public byte QueueSize { get; set; }
        #endregion
    }
    
}
