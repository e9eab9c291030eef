namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    /// <summary>
    /// program type of address
    /// </summary>
    public enum ProgramType
    {
        /// <summary>
        /// None is 0 and the default; the others follow as 1 to 7, so reordering changes their
        /// numbers.
        /// </summary>
        None,
        CalibrationVariables,//*!< calibration variables, constants */
        Code,               //!< code
        Data,               //!< data
        ExcludeFromFlash,   //!< excluded from binary flash program
        OfflineData,        //!< additional data provided in a postprocessing phase
        Reserved,           //!< reserved
        Variables           //!< Variables
    };
}
