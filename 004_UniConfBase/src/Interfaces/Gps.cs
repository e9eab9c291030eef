/*
 * GPS interface settings whose constructor sets a poll rate of 1000 and the Nmea protocol.
 */
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class Gps : AbstractInterface
    {
        #region Fields

        private uint pollRate;

        private GpsProtocol protocol;
       
        #endregion
     
	    #region Constructor

 	    public Gps()
	    {
            // Defaults exist only here. The PollRate and Protocol setters accept any value,
            // including zero for the poll rate.
            pollRate = 1000;
            protocol = GpsProtocol.Nmea;
	    }
	    #endregion
     
	    #region Properties

        public uint PollRate
        {
            get
            {
                return pollRate;
            }

            set
            {
                pollRate = value;
            }
        }

        public GpsProtocol Protocol
        {
            get
            {
                return protocol;
            }
      
            set
            {
                protocol = value;
            }
        }

	    #endregion
    }
}
