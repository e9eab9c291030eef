using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.Display
{
    /// <summary>
    /// Interface for display groups
    /// </summary>
    public interface IDisplayGroup
    {
        /// <summary>
        /// Name of group
        /// </summary>
        string Name { get; set; }
    }
}
