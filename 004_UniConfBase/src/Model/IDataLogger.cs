/*
 * Describes a data logger as a set of properties: its recording, transport and conversion
 * settings, firmware and format versions, project, identity strings and raw byte blocks, plus a
 * boolean configuration check.
 */
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model {
    public interface IDataLogger {
        RecordingConfiguration Configuration { get; set; }
        /// <summary>
        /// Write-only, so callers cannot read the value back through this property.
        /// </summary>
        RecordingConfiguration Configuration_NoCheck { set; }
        Conversion Conversion { get; set; }
        bool DeleteData { get; set; }
        VelmerixVersion Firmware { get; set; }
        int ApiLevel { get; set; }
        /// <summary>
        /// Read-only here, unlike Firmware, which also has a setter.
        /// </summary>
        VelmerixVersion FormatVersion { get; }
        string PhoneNumber { get; set; }
        Project Project { get; set; }
        string SerNo { get; set; }
        TransportConfiguration Transport { get; set; }
        string Vin { get; set; }
        bool CheckConfiguration();
   
        byte[] Instrumentation { get; set; }
        byte[] Licenses { get; set; }
        string F_ART { get; }
        int F_TP { get; }
        int F_LT { get; }
        int F_CG { get; }
        int F_NC { get; }
        int F_MG { get; }
        int F_DI { get; }
        int F_DO { get; }
        int F_MD { get; }
        int F_GP { get; }
        int F_GPHZ { get; }
    }
}
