namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// Authentication of a PPP connection; the value goes to the logger as it is.
    /// </summary>
    public enum PppAuthentication
    {
        /// <summary>Any method the peer offers</summary>
        Any = 0
    }
}
