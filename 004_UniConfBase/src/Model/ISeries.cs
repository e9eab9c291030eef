using System.Collections.ObjectModel;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for a series of signals
    /// </summary>
    public interface ISeries
    {
        /// <summary>
        /// Longer descriptive comment
        /// </summary>
        string Comment { get; set; }
        /// <summary>
        /// Identifier of the series
        /// </summary>
        uint Id { get; set; }
        /// <summary>
        /// Name of the series
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Signals of this series
        /// </summary>
        ReadOnlyCollection<ISignal> Signals { get; }

        /// <summary>
        /// append signal
        /// </summary>
        /// <param name="signal">signal to be added</param>
        void AddSignal(ISignal signal);
        /// <summary>
        /// Remove a signal from the series
        /// </summary>
        /// <param name="signal">Signal</param>
        /// <returns>Whether the given signal was found and removed</returns>
        bool RemoveSignal(ISignal signal);
    }
}
