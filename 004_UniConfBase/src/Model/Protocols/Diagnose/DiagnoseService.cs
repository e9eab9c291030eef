namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// Common base of the services a diagnostic device offers.
    /// </summary>
    public abstract class DiagnoseService
    {
        /// <summary>
        /// Protected, so instances only come from derived service types.
        /// </summary>
        protected DiagnoseService()
        {
        }
    }
}
