using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// The records of the diagnose signals of a logger configuration.
    /// </summary>
    public class DiagnoseSignalRecordDict : Dictionary<DiagnoseSignal, DiagnoseSignalRecord>
    {
    }
}
