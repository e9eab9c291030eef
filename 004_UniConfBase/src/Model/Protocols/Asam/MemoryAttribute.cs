namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    /// <summary>
    /// memory attribute
    /// </summary>
    public enum MemoryAttribute
    {
        /// <summary>
        /// not defined
        /// </summary>
        None,
        /// <summary>
        /// inside uC
        /// </summary>
        Intern,
        /// <summary>
        /// outside uC
        /// </summary>
        Extern
    }
}
