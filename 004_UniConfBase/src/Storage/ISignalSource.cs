using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Storage.Events;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Interface for all signal source types (driver database)
    /// </summary>
    public interface ISignalSource: IStorage
    {
        #region Events
        /// <summary>
        /// Event, wich asks for a decision while loading
        /// </summary>
        event EventHandler<DecisionEventArgs> DecisionEvent;

        /// <summary>
        /// Event, wich asks for import options while loading a signal source
        /// </summary>
        event EventHandler<ImportOptionsEventArgs> ImportOptionsEvent;
        #endregion
        #region Public members
        /// <summary>
        /// Collection of Devices. 
        /// </summary>
        Collection<IMeasureDevice> Devices { get; }

        /// <summary>
        /// Database identifier (database version)
        /// </summary>
        uint Id { get; set; }
        /// <summary>
        /// Full path of the signal source (e.g. database)
        /// </summary>
        string SourcePath { get; }
        /// <summary>
        /// The type of the database as a string
        /// </summary>
        string SourceTypeString { get; }

        /// <summary>
        /// Collzction of Busses. 
        /// </summary>
        IList<IMeasureBus> MeasBusses { get; }

        /// <summary>
        /// Settable, so it can change after loading; compare the get-only UseDeviceInterface below.
        /// </summary>
        bool HasArPdus { get; set; }

        /// <summary>
        /// Read-only, so only the implementation decides it; callers of this interface cannot
        /// switch it.
        /// </summary>
        bool UseDeviceInterface { get; }

        #endregion
        /// <summary>
        /// Loads the current signal source
        /// </summary>
        /// <returns>true, if no error occured</returns>
        bool Load();
    }
}
