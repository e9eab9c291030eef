namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// Mode of the timed wake-up (<see cref="IAutoWake"/>); the value goes to the logger as it is.
    /// </summary>
    public enum AutoWakeModes
    {
        /// <summary>No timed wake-up</summary>
        Off = 0
    }
}
