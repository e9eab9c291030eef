/*
 * Adds a connection check type and a check URI string to the shared interface fields, and checks
 * neither value.
 */
using System;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public abstract class AbstractNetworkInterface : AbstractInterface
    {
        #region Properties
        public eNetConnCheckType netConnCheckType {get; set;}
        public String nettConnCheckUri { get; set; }
        #endregion
    }
}
