namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// How the modem selects the mobile network; the value goes to the logger as it is.
    /// </summary>
    public enum NetworkSelection
    {
        /// <summary>Any available network</summary>
        Any = 0
    }
}
