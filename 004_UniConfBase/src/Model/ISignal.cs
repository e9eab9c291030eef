using System.Collections.Generic;
using System.Collections.ObjectModel;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model.Functions;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for signals
    /// </summary>
    public interface ISignal
    {
        /// <summary>
        /// Longer descriptive comment
        /// </summary>
        string Comment { get; set; }
        /// <summary>
        /// Function applied to the signal values
        /// </summary>
        IFunction Function { get; set; }
        /// <summary>
        /// Identifier of the signal
        /// </summary>
        uint Identifier { get; set; }
        /// <summary>
        /// Device this signal belongs to
        /// </summary>
        IMeasureDevice MeasureDevice { get; set; }
        /// <summary>
        /// Name of the signal
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Series containing this signal
        /// </summary>
        ReadOnlyCollection<ISeries> Series { get; }
        /// <summary>
        /// Type of the signal
        /// </summary>
        SignalType SignalType { get; set; }
        /// <summary>
        /// Descriptor of the signal source
        /// </summary>
        string SourceDescriptor { get; set; }
        /// <summary>
        /// Value type of the signal
        /// </summary>
        VelmerixValueType ValueType { get; }
        /// <summary>
        /// Text table of the signal
        /// </summary>
        TextTable TextTable { get; }

        /// <summary>
        /// append series
        /// </summary>
        /// <param name="series">series to be added</param>
        void AddSeries(ISeries series);
        /// <summary>
        /// Remove a series from the signal
        /// </summary>
        /// <param name="series">Series</param>
        /// <returns>Whether the given series was found and removed</returns>
        bool RemoveSeries(ISeries series);

        /// <summary>
        /// Objects using this signal
        /// </summary>
        HashSet<object> UsedBy { get; }
    }
}
