namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// A hardware interface of a logger or device (CAN, Ethernet, modem, ...).
    /// </summary>
    public interface IInterface
    {
        /// <summary>
        /// Longer descriptive comment
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Identifier of the interface
        /// </summary>
        uint Id { get; set; }

        /// <summary>
        /// Name of the interface
        /// </summary>
        string Name { get; set; }
    }
}
