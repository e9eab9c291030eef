namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    /// <summary>
    /// Header length of the messages a logger records (F_LT).
    /// </summary>
    public enum eMessageHeader
    {
        /// <summary>Short message header.</summary>
        Short = 0,

        /// <summary>Long message header.</summary>
        Long
    }
}
