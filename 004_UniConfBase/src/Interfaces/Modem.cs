/*
 * Modem interface that owns a PPP connection and a SIM card. Both are created in the constructor
 * and protected from null by their setters, so callers can read them without null checks. The Port
 * reference has no such guard and stays null until it is assigned.
 */
using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class Modem : AbstractNetworkInterface
    {
        #region Fields

        private Ppp pppConnection;
        private SimCard simCard;
        #endregion
       
	    #region Constructor

        public Modem()
        {
            this.pppConnection = new Ppp();
            this.simCard = new SimCard();
	    }
	    #endregion
     
	    #region Properties
        public ModemPort Port { get; set; }

		public Ppp PppConnection
        {
            get
            {
                return pppConnection;
            }

            set
            {
                // The setter keeps the caller's Ppp instance itself rather than copying its
                // values, so later edits through that reference show up here.
                if (value != null)
                {
                    pppConnection = value;
                }
                else
                {
                    throw new ArgumentNullException(
                        MethodBase.GetCurrentMethod()
                                  .Name,
                        Resources.ArgumentNullException);
                }
            }
		}

	    public SimCard SimCardGprs
	    {
		    get
		    {
			    return simCard;
		    }

		    set
		    {
                // As with PppConnection, the SimCard object is taken by reference and null throws
                // ArgumentNullException.
                if (value != null)
                {
                    simCard = value;
                }
                else
                {
                    throw new ArgumentNullException(
                        MethodBase.GetCurrentMethod()
                                  .Name,
                        Resources.ArgumentNullException);
                }
		    }
	    }

        public bool ForceRemoteChange { get; set; }
        #endregion
    }
}
