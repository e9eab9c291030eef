/*
 * Holds an Mcc and Mnc pair with no validation. SimCard.AddPreferredNetwork treats two entries
 * with equal Mcc and Mnc as duplicates.
 */
namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class GprsNetwork
    {
	    #region fields

	    private uint mcc;
	    private uint mnc;

	    #endregion

	    #region constructor

	    public GprsNetwork()
	    {
	    }

	    #endregion

	    #region properties

	    public uint Mcc
	    {
		    get
		    {
			    return mcc;
		    }

		    set
		    {
			    mcc = value;
		    }
	    }

	    public uint Mnc
	    {   
		    get
		    {
			    return mnc;
		    }

		    set
		    {
			    mnc = value;
		    }
	    }

	    #endregion
    }
}
