namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    /// <summary>
    /// Acces Types according to ASAM specifications v1.0
    /// </summary>
    public enum AccessType
    {
        /// <summary>
        /// access is NOT allowed over XCP 
        /// </summary>
        NotAllowed,
        /// <summary>
        ///  access is only valid when NO XCP tool IS connected
        /// </summary>
        WithoutXcpOnly,
        /// <summary>
        ///  access is only valid when an XCP tool IS connected
        /// </summary>
        WithXcpOnly,
        /// <summary>
        /// access is always valid
        /// </summary>
        DoNotCare
    }
}
