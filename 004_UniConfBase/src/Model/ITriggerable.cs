namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for objects controlled by a trigger
    /// </summary>
    public interface ITriggerable
    {
        /// <summary>
        /// Longer descriptive comment
        /// </summary>
        string Comment { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Short name
        /// </summary>
        string ShortName { get; set; }
        /// <summary>
        /// Trigger
        /// </summary>
        ITrigger Trigger { get; set; }
    }
}
