/*
 * Plain data holder for automatic wake-up settings. Every property is an auto-property, so the
 * mode, the measure and wake-up times and the week-day mask are stored exactly as given.
 */
namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class AutoWake : IAutoWake
    {
        public AutoWakeModes AutoWakeMode { get; set; }
        public bool MeasureActive { get; set; }
        public uint MeasureTime { get; set; }
        public uint WeekDayMask { get; set; }
        public uint WakeUpTime { get; set; }


        #region Constructors and Destructors
       
        public AutoWake()
        {
        }    
        #endregion

    }
}
