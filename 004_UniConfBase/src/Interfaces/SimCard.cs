/*
 * Holds the SIM settings a Modem uses: access point name, PIN, required quality, SmsCenter and
 * TargetNumber, plus a preferred network list and a selection strategy. Each string setter
 * validates its input and throws on failure. A stored string has therefore either passed its check
 * or is the empty string set by the constructor. PreferredNetworks returns the collection itself,
 * so items added through it skip the duplicate check in AddPreferredNetwork.
 */
using System;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class SimCard
    {
        #region Fields

        private string accessPointName;
        private string pin;
        private ushort requiredQuality;
        private string smsCenter;
        private string targetNumber;
        private System.Collections.ObjectModel.Collection<GprsNetwork> preferedNetworks;
        private NetworkSelection networkSelection;
        #endregion
     
        #region Constructor

        public SimCard()
        {
            this.accessPointName = string.Empty;
            this.pin = string.Empty;
            this.smsCenter = string.Empty;
            this.targetNumber = string.Empty;
            this.preferedNetworks = new System.Collections.ObjectModel.Collection<GprsNetwork>();
            // Selection starts at Any and the preferred list starts empty. RequiredQuality starts
            // at zero.
            this.networkSelection = NetworkSelection.Any;
        }
        #endregion
     
        #region Properties

        public string AccessPointName
        {
            get
            {
                return accessPointName;
            }

            // Only values that Uri.CheckHostName classifies as a DNS name are kept. Null, the
            // empty string, IP address literals and other strings throw ArgumentException, so once
            // set, the access point name cannot be cleared back to empty.
            set
            {
                // as /r/n is valid within an dns name this has to be checked!
                if (Uri.CheckHostName(value) == UriHostNameType.Dns)
                {
                    this.accessPointName = value;
                }
                else
                {
                    System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);    
                }
            }
        }

        public System.Collections.ObjectModel.Collection<GprsNetwork> PreferredNetworks
        {
            get
            {
                return preferedNetworks;
            }
        }

	    public NetworkSelection NetworkSelectionStrategy
	    {
		    get
		    {
			    return networkSelection;
		    }

		    set
		    {
			    networkSelection = value;
		    }
	    }

        public string Pin
        {
            get
            {
                return pin;
            }

            // Accepted values are the empty string, or 4 to 8 characters that are all digits.
            // Example: four digits are stored, while three digits, or five characters containing a
            // letter, throw ArgumentOutOfRangeException. char.IsDigit also counts non-ASCII
            // decimal digits as digits.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
                else if (value.Length >= 4 && value.Length <= 8)
                {
                    foreach (char ch in value)
                    {

                        if (char.IsDigit(ch) == false)
                        {
                            throw new ArgumentOutOfRangeException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentExceptionValue);
                        }
                    }
                }
                else if (value.Length == 0)
                {
                    // this is OK!
                }
                else
                {
                    throw new ArgumentOutOfRangeException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentExceptionValue);
                }

                pin = value;
            }
        }

        public ushort RequiredQuality
        {
            get
            {
                return requiredQuality;
            }

            set
            {
                // Values 0 through 31 are stored, and 32 or above throws
                // ArgumentOutOfRangeException.
                if (value > 31)
                {
                    throw new ArgumentOutOfRangeException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentExceptionValue);
                }

                requiredQuality = value;
            }
        }

        public string SmsCenter
        {
            get
            {
                return smsCenter;
            }

            set
            {
                // Null throws ArgumentNullException, and any value that PhoneNumber.IsValid
                // rejects throws ArgumentException. The field is written only after both checks
                // pass.
                if (value == null)
                {
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
                else if (PhoneNumber.IsValid(value) == false)
                {
                    System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }

                this.smsCenter = value;
            }
        }

        public string TargetNumber
        {
            get
            {
                return targetNumber;
            }

            set
            {
                // Same checks as SmsCenter, with the same exception types.
                if (value == null)
                {
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
                else if (PhoneNumber.IsValid(value) == false)
                {
                    System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }

                this.targetNumber = value;
            }
        }
        #endregion

        #region Methods

        public void AddPreferredNetwork(GprsNetwork network)
        {
            if (network == null)
            {
                // The parameter name is read by reflection from the method's first parameter,
                // which gives network.
                ParameterInfo[] argumentDescriptions = MethodBase.GetCurrentMethod().GetParameters();
                throw new ArgumentNullException(argumentDescriptions[0].Name, Resources.ArgumentNullException);
            }

            // Duplicates are found by equal Mcc and Mnc, not by reference. A second object with
            // the same pair is rejected with ArgumentException, and accepted entries keep
            // insertion order.
            foreach (GprsNetwork tmpNetwork in this.preferedNetworks)
            {
                if (tmpNetwork.Mcc == network.Mcc && tmpNetwork.Mnc == network.Mnc)
                {
                    ParameterInfo[] argumentDescriptions = MethodBase.GetCurrentMethod().GetParameters();
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, argumentDescriptions[0].Name);
                }
            }

            this.preferedNetworks.Add(network);
        }

        public bool RemovePreferredNetwork(GprsNetwork network)
        {
            if (network == null)
            {
                System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
                throw new ArgumentNullException(method.GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Remove uses GprsNetwork's default equality, which is reference equality because that
            // class does not override Equals. A new object with matching Mcc and Mnc is therefore
            // not found, and false is returned.
            return this.preferedNetworks.Remove(network);
        }

        #endregion
    }
}
