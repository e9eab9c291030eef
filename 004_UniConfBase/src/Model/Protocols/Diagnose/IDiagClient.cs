namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// The different enum type
    /// </summary>
    public enum eDiagType
    {
        /// <summary>
        /// An unknwon Protocol
        /// </summary>
        Unknown,
        /// <summary>
        /// The OBD2 variant
        /// </summary>
        OBD2,
        /// <summary>
        /// unified diagnostic services
        /// </summary>
        UDS,
        /// <summary>
        /// none-standard J1939 data link
        /// </summary>
        J1939,
        /// <summary>
        /// KWP2000 diagnostic standard
        /// </summary>
        KWP,

    }
    /// <summary>
    /// Diagnostic client providing its diagnostic type
    /// </summary>
    public interface IDiagClient {
        /// <summary>
        /// Get-only, so the diagnostic type is fixed by the implementation and cannot be set
        /// through this interface; an unset eDiagType reads as Unknown.
        /// </summary>
        eDiagType DiagType { get; } 
    }
}
