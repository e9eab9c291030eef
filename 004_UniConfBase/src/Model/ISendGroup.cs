namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for send groups
    /// </summary>
    public interface ISendGroup: ITriggerable
    {
        /// <summary>
        /// Unique Id of send group
        /// </summary>
        uint Id { get; set; }
    }
}
