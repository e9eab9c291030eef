/*
 * Abstract base for the port types a Modem's Port property can hold. It adds no members of its
 * own.
 */
namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public abstract class ModemPort : AbstractInterface
    {
     
	    #region Constructor
        protected ModemPort()
	    {
	    }
	    #endregion
     
    }
}
