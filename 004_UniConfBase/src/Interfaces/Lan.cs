/*
 * Network data interface that adds a LAN security setting. It starts at NONE and is stored without
 * checks. Addressing comes from the inherited IPv4 and server settings.
 */
namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class Lan : NetworkDataInterface
    {
        #region Fields

        private eLanSecurity lanSecurity;
     
        #endregion

	    #region Constructor


        public Lan()
        {
            lanSecurity = eLanSecurity.NONE;
	    }
	    #endregion
     
	    #region Properties

        public eLanSecurity LanSecurity
        {
            get
            {
                return lanSecurity;
            }

            set
            {
                lanSecurity = value;
            }
        }
       
	    #endregion
    }
}
