using System.Collections.ObjectModel;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Storage;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Type of Measure Bus
    /// </summary>
    public enum eMeasureBusType
    {
        /// <summary>
        /// Unknown Type, should not be used
        /// </summary>
        Unknown,
        /// <summary>
        /// System signals (AD, etc.)
        /// </summary>
        System,
        /// <summary>
        /// CAN Id
        /// </summary>
        Can,
        /// <summary>
        /// Ethernet Id
        /// </summary>
        Ethernet,
        /// <summary>
        /// Flexray Id
        /// </summary>
        FlexRay,
        /// <summary>
        /// LIN Bus Id
        /// </summary>
        Lin,
    }

    /// <summary>
    /// Interface for a measurement bus
    /// </summary>
    public interface IMeasureBus
    {
        /// <summary>
        /// Name of the bus, displayed in List
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Longer descriptive comment
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Identifier, unique together with the type
        /// </summary>
        uint Id { get; set; }
        /// <summary>
        /// Get the type of this measure Bus
        /// </summary>
        eMeasureBusType BusType { get; }
    }

    /// <summary>
    /// Interface for a measure Device
    /// </summary>
    public interface IMeasureDevice
    {
        /// <summary>
        /// Longer descriptive comment
        /// </summary>
        string Comment { get; set; }
        /// <summary>
        /// List of all interfaces
        /// </summary>
        Collection<IInterface> Interfaces { get; }
        /// <summary>
        /// List of all signals of this device
        /// </summary>
        Collection<ISignal> Signals { get; }

        /// <summary>
        /// Identifier, uniqoe
        /// </summary>
        uint Id { get; set; }
        /// <summary>
        /// Name of the device, displayed in List
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Identifier of bus
        /// </summary>
        int DeviceBusIdx { get; set; }
        /// <summary>
        /// Get the type of this measure device
        /// </summary>
        eMeasureBusType BusType { get; }
        /// <summary>
        /// Sources of this measure Device
        /// </summary>
        Collection<ISeries> Series { get; } 
        /// <summary>
        /// SignalSource of this measure Device
        /// </summary>
        ISignalSource Source { get; set; }

        /// <summary>
        /// append Interface
        /// </summary>
        /// <param name="iface">Interface to be added</param>
        void AddInterface(IInterface iface);
        /// <summary>
        /// append signal
        /// </summary>
        /// <param name="signal">signal to be added</param>
        void AddSignal(ISignal signal);
        /// <summary>
        /// Remove a interface from the list of interfaces
        /// </summary>
        /// <param name="iface">Interface</param>
        /// <returns>Whether the given interface was found in list (nd got removed) or not</returns>
        bool RemoveInterface(IInterface iface);
        /// <summary>
        /// Remove a signal from the list of signals
        /// </summary>
        /// <param name="signal">Signal</param>
        /// <returns>Whether the given signal was found in list (nd got removed) or not</returns>
        bool RemoveSignal(ISignal signal);
    }
}
