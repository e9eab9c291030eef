using DE.Velmerix.UniConf.Base.Basics;
using System.Net;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage
{
    /// <summary>
    /// <para>This class is an abstract base class for all Data-Server Storage implementations.</para>
    /// </summary>
    public abstract class AbstractStorageServer : AbstractDataStorage, IStorageServer
    {
        /// <summary>
        /// This field holds the encryption flag.
        /// </summary>
        private bool isEncrypted;

        /// <summary>
        /// This field holds the password.
        /// </summary>
        private MappedString password;

        /// <summary>
        /// This field holds the port number to use.
        /// </summary>
        private uint port;

        /// <summary>
        /// This field holds the session limit.
        /// </summary>
        private uint sessionLimit;

        /// <summary>
        /// This field holds the username.
        /// </summary>
        private string username;

        /// <summary>
        /// This field holds the login credentials description.
        /// </summary>
        public abstract eCredTypes CredType { get; set; }

        /// <summary>
        /// C'tor
        /// </summary>
        protected AbstractStorageServer()
            : base()
        {
            // Empty rather than null, so the getters never return null; the setters reject null as
            // well.
            password = string.Empty;
            username = string.Empty;
        }

        /// <summary>
        /// This property holds the IP address of the server device if available.
        /// </summary>
        public IPAddress Address { get; set; }

        /// <summary>
        /// This field is usually used to let the address string be resolved before each transmission.
        /// </summary>
        public bool DynamicResolve { get; set; }

        /// <summary>
        /// This property returns the encryption flag.
        /// </summary>
        public bool IsEncrypted
        {
            get
            {
                return isEncrypted;
            }
            set
            {
                isEncrypted = value;
            }
        }

        /// <summary>
        /// This property returns the password.
        /// </summary>
        public MappedString Password
        {
            get
            {
                return password;
            }
            set
            {
                if (value != null)
                {
                    // The existing MappedString receives the text through SetText instead of being
                    // replaced.
                    password.SetText((string) value);
                }
                else
                {
                    // GetCurrentMethod().Name inside a setter is the accessor name set_Password,
                    // not the property name.
                    throw new System.ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// This property returns teh port number to use.
        /// </summary>
        public uint Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }

        /// <summary>
        /// This property returns the session limit.
        /// </summary>
        public uint SessionLimit
        {
            get
            {
                return sessionLimit;
            }
            set
            {
                sessionLimit = value;
            }
        }

        /// <summary>
        /// This property is used to set a connection timeout.
        /// </summary>
        public uint Timeout { get; set; }

        /// <summary>
        /// This property returns the username.
        /// </summary>
        public string UserName
        {
            get
            {
                return username;
            }
            set
            {
                if (value != null)
                {
                    username = value;
                }
                else
                {
                    throw new System.ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// This method processes path annotations and returns the assessment status.
        /// </summary>
        /// <param name="filePath">The path to validate.</param>
        /// <returns>True if handled; otherwise false.</returns>
        public override bool CanHandle(string filePath)
        {
            // Every field is reset first so nothing from an earlier probe survives. This also
            // makes Address null, so it always becomes the loopback address below.
            Init();
            var result = false;
            System.Uri uri;

            // check if absolute
            if (System.Uri.TryCreate(filePath, System.UriKind.Absolute, out uri))
            {
                // Only absolute URIs are accepted; a relative path leaves Location unchanged and
                // returns false.
                Location = uri;
                result = true;
            }

            if (result)
            {
                // init data
                if (!string.IsNullOrEmpty(Location.UserInfo))
                {
                    // Split at the first colon, so user:pa:ss gives user name user and password
                    // pa:ss.
                    var sep = Location.UserInfo.IndexOf(':');

                    // A leading colon (sep 0) is not a split: the whole text, colon included,
                    // becomes the user name, and Password keeps the empty value from Init.
                    if (sep > 0)
                    {
                        UserName = Location.UserInfo.Substring(0, sep);
                        Password = Location.UserInfo.Substring(sep + 1);
                    }
                    else // only username supplied
                    {
                        UserName = Location.UserInfo;
                    }
                }
                else
                {
                    UserName = string.Empty;
                    Password = string.Empty;
                }

                // Uri.Port is -1 when the scheme has no default port and none is given; an
                // unchecked cast turns that into uint.MaxValue.
                Port = (uint)Location.Port;

                if (Address == null)
                {
                    Address = IPAddress.Loopback;
                }
            }

            return result;
        }

        /// <summary>
        /// <para>This method realizes the common <see cref="System.IDisposable"/> pattern.</para>
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// <para>This method is used to initialize the object.</para>
        /// </summary>
        protected void Init()
        {
            // The fields are set directly, which skips the setters' null checks. password is
            // replaced from the empty string rather than set through SetText.
            isEncrypted = false;
            password = string.Empty;
            port = 0;
            sessionLimit = 0;
            Timeout = 0;
            username = string.Empty;
            Address = null;
        }
    }
}
