using System;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;
using DE.Velmerix.UniConf.Model.Diagnose.Parser;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// Signal source read from a diagnose definition file (DiagnoseDefinition schema); each derived class
    /// takes the protocol clients of its protocol and builds devices and signals from them.
    /// </summary>
    public abstract class DiagnoseStorage : AbstractSignalSource, ITriggerable, IDiagClient
    {
        /// <summary>
        /// Version given to every file that CanHandle accepts.
        /// </summary>
        private const ushort DefaultVersion = 0x0100;

        private const string SourceType = "Diagnose definition";

        /// <summary>The definition read by <see cref="Load"/>, holding only the protocol clients of <see cref="RequiredProtocolType"/>.</summary>
        protected DiagnoseDef diagnoseDef;

        private string shortName;

        protected DiagnoseStorage()
            : base()
        {
            this.shortName = string.Empty;
            SourceTypeString = SourceType;
        }

        /// <summary>
        /// Gets the protocol of the clients this storage takes from the definition.
        /// </summary>
        protected abstract ProtocolType RequiredProtocolType { get; }

        public abstract eDiagType DiagType { get; }

        /// <summary>
        /// Gets or sets the trigger that starts and stops the diagnostic requests.
        /// </summary>
        public ITrigger Trigger { get; set; }

        public string ShortName
        {
            get { return this.shortName; }
            // Null is stored as empty, so the getter never returns null.
            set { this.shortName = value ?? string.Empty; }
        }

        /// <summary>
        /// A diagnose definition is read on the PC, no device connection needed.
        /// </summary>
        public override bool UseDeviceInterface
        {
            get { return false; }
        }

        /// <summary>
        /// Accepts a file that reads as a diagnose definition and holds a protocol client of <see cref="RequiredProtocolType"/>.
        /// </summary>
        public override bool CanHandle(string filePath)
        {
            // base method sets also Current member.
            base.CanHandle(filePath);

            // Non-file locations, and definitions without a client of the required protocol, are
            // rejected. Current is reset so that no rejected location remains.
            if (!Current.IsFile || ReadDefinition(Current.LocalPath) == null)
            {
                Current = null;
                return false;
            }

            Version = new VelmerixVersion(DefaultVersion);
            SourcePath = Current.ToString();
            return true;
        }

        /// <summary>
        /// Reads the definition; derived classes build their devices from <see cref="diagnoseDef"/>.
        /// </summary>
        /// <returns>True if the definition holds a protocol client of <see cref="RequiredProtocolType"/>.</returns>
        public override bool Load()
        {
            if (Location == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
            }

            // Devices are cleared before reading, so a failed read leaves no devices from an
            // earlier load.
            Devices.Clear();
            // CanHandle keeps nothing it reads, so the file is read again here and may have
            // changed in between.
            this.diagnoseDef = ReadDefinition(Location.LocalPath);
            if (this.diagnoseDef == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionCanHandle);
            }

            return true;
        }

        /// <summary>
        /// Maps the raw data type of a definition's signal to the signal base type.
        /// </summary>
        public static SignalBaseType CreateSignalType(DE.Velmerix.UniConf.Model.Diagnose.Parser.SignalType signal)
        {
            switch (signal.dataType)
            {
                case RawDataTypeType.@int:
                    return SignalBaseType.Signed;

                case RawDataTypeType.@float:
                    // Floats wider than 32 bits need Double; for example bitLen 64 gives Double
                    // and 32 gives Float.
                    return signal.bitLen > 32 ? SignalBaseType.Double : SignalBaseType.Float;

                default:
                    // Every other raw type maps to Unsigned.
                    return SignalBaseType.Unsigned;
            }
        }

        /// <summary>
        /// Reads a definition and keeps only the protocol clients of <see cref="RequiredProtocolType"/>.
        /// </summary>
        /// <returns>The definition, or null if the file is no definition or has no such client.</returns>
        private DiagnoseDef ReadDefinition(string path)
        {
            DiagnoseDef result = DiagnoseImport.ReadDiagnoseDefinition(path);
            if (result == null)
            {
                return null;
            }

            // Other protocols' clients are removed from the returned object itself. A file holding
            // only other protocols gives null, as a missing file does.
            result.ProtocolClient.RemoveAll(client => client.protocol != this.RequiredProtocolType);
            return result.ProtocolClient.Count > 0 ? result : null;
        }
    }
}
