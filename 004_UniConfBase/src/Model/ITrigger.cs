using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for triggers
    /// </summary>
    public interface ITrigger
    {
        /// <summary>
        /// Follow up time
        /// </summary>
        uint FollowUpTime { get; set; }
        /// <summary>
        /// Identifier of the trigger
        /// </summary>
        uint Id { get; set; }
        /// <summary>
        /// Initial state of the trigger
        /// </summary>
        bool InitialState { get; set; }
        /// <summary>
        /// Name of the trigger
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Condition to switch off
        /// </summary>
        IBoolExpression OffList { get; set; }
        /// <summary>
        /// Condition to switch on
        /// </summary>
        IBoolExpression OnList { get; set; }
        /// <summary>
        /// Suppress log event
        /// </summary>
        bool SuppressLogEvent { get; set; }
        /// <summary>
        /// Change count
        /// </summary>
        int ChangeCount { get; set; }
    }
}
