namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    /// <summary>
    /// Time stamp format of the messages a logger records (F_TP).
    /// </summary>
    public enum eTimestamp
    {
        /// <summary>Full time stamp.</summary>
        TStampFull,

        /// <summary>Time of day only.</summary>
        TStampTime,

        /// <summary>Time stamp in a one-byte header.</summary>
        TStampZHeader1,

        /// <summary>Time stamp in a four-byte header.</summary>
        TStampZHeader4 = 3
    }
}
