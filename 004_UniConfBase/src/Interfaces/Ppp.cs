/*
 * Holds the settings for one PPP connection: authentication, timeout, connection type, and the
 * user, password and phone number strings. The constructor sets every string to empty and the
 * string setters reject null, so the three strings are never null. Beyond that, no value is
 * checked.
 */
using System;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class Ppp
    {
        #region Fields

        private PppAuthentication authentication;
        /// <summary>
        /// No unit or range is enforced, and the timeout starts at zero because the constructor
        /// leaves it unset.
        /// </summary>
        private uint connectionTimeout;
        private string password;
        private string phoneNumber;
        private PppType type;
        private string user;

        #endregion

	    #region Constructor

        public Ppp()
        {
            this.authentication = PppAuthentication.Any;
            this.password = string.Empty;
            this.phoneNumber = string.Empty;
            this.type = PppType.Gprs;
            this.user = string.Empty;
	    }
	    #endregion
     
	    #region Properties

        public PppAuthentication Authentication
        {
            get
            {
                return authentication;
            }

            set
            {
                authentication = value;
            }
        }

        public uint ConnectionTimeout
        {
            get
            {
                return connectionTimeout;
            }

            set
            {
                connectionTimeout = value;
            }
        }

        public string Password
        {
            get
            {
                return password; 
            }

            set
            {
                // An empty password is accepted, and only null throws. The parameter name passed
                // to the exception is the accessor name set_Password.
                if (value != null)
                {
                    password = value;
                }
                else
                {
                    throw new ArgumentNullException(
                        System.Reflection.MethodBase.GetCurrentMethod()
                                                    .Name,
                        Resources.ArgumentNullException);
                }
            }
        }

        public string PhoneNumber
        {
            get
            {
                return phoneNumber;
            }

            set
            {
                // The phone number is not format-checked here, unlike SimCard's SmsCenter and
                // TargetNumber, which go through PhoneNumber.IsValid.
                if (value != null)
                {
                    phoneNumber = value;
                }
                else
                {
                    throw new ArgumentNullException(
                        System.Reflection.MethodBase.GetCurrentMethod()
                                                    .Name,
                        Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// ConnectionType is backed by the field named type, which the constructor sets to Gprs.
        /// </summary>
        public PppType ConnectionType
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        public string User
        {
            get
            {
                return user;
            }

            set
            {
                // An empty user name is allowed, and only null is refused.
                if (value != null)
                {
                    user = value;
                }
                else
                {
                    throw new ArgumentNullException(
                        System.Reflection.MethodBase.GetCurrentMethod()
                                                    .Name,
                        Resources.ArgumentNullException);
                }
            }
        }
        #endregion
    }
}
