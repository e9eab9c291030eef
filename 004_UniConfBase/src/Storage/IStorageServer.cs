using System;
using System.Net;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Storage
{
    /// <summary>
    /// Kind of credentials used for a server
    /// </summary>
    [Flags]
    public enum eCredTypes
    {
        /// <summary>
        /// NONE is 0, so HasFlag(NONE) is true for every value.
        /// </summary>
        NONE = 0,
        USERPASS = 1,
        CERTIFICATE = 2,
        /// <summary>
        /// BOTH equals USERPASS | CERTIFICATE (1 | 2 = 3), so HasFlag(USERPASS) is also true for
        /// BOTH; compare with equality when only user and password are meant.
        /// </summary>
        BOTH = 3
    }

    /// <summary>
    /// Interface for storage servers
    /// </summary>
    public interface IStorageServer : IDataStorage, IStorage, IDisposable
    {
        /// <summary>
        /// Address of the server
        /// </summary>
        IPAddress Address { get; set; }
        /// <summary>
        /// Resolve the address dynamically
        /// </summary>
        bool DynamicResolve { get; set; }
        /// <summary>
        /// Connection is encrypted
        /// </summary>
        bool IsEncrypted { get; set; }
        /// <summary>
        /// Password for the server
        /// </summary>
        MappedString Password { get; set; }
        /// <summary>
        /// Port of the server
        /// </summary>
        uint Port { get; set; }
        /// <summary>
        /// Limit of a session
        /// </summary>
        uint SessionLimit { get; set; }
        /// <summary>
        /// Timeout
        /// </summary>
        uint Timeout { get; set; }
        /// <summary>
        /// User name for the server
        /// </summary>
        string UserName { get; set; }
        /// <summary>
        /// Kind of credentials
        /// </summary>
        eCredTypes CredType { get; set; }
    }
}
