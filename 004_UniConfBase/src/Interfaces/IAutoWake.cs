namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// Timed wake-up of the logger (alarm).
    /// </summary>
    public interface IAutoWake
    {
        /// <summary>
        /// Wake-up mode; Off disables it
        /// </summary>
        AutoWakeModes AutoWakeMode { get; set; }

        /// <summary>
        /// Whether the logger measures after waking up
        /// </summary>
        bool MeasureActive { get; set; }

        /// <summary>
        /// How long the logger stays awake, in seconds
        /// </summary>
        uint MeasureTime { get; set; }

        /// <summary>
        /// Days of the week on which the logger wakes up (bit 0 = first day)
        /// </summary>
        uint WeekDayMask { get; set; }

        /// <summary>
        /// Time of day of the wake-up, in milliseconds
        /// </summary>
        uint WakeUpTime { get; set; }
    }
}
