using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// Powering the logger off by a trigger.
    /// </summary>
    public interface IPowerOff
    {
        /// <summary>
        /// Flags of the power-off
        /// </summary>
        uint Flags { get; set; }

        /// <summary>
        /// Trigger that powers the logger off
        /// </summary>
        ITrigger Trigger { get; set; }
    }
}
