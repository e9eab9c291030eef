/*
 * Gives network data interfaces a replaceable IPv4 configuration and a fixed server-address
 * configuration, both created with defaults. Ipv4 rejects null with a NullReferenceException.
 * Ipv4Srv is read-only and is changed only through its own members.
 */
using System;
using System.Net.NetworkInformation;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public abstract class NetworkDataInterface : AbstractNetworkInterface
    {
        #region Fields
        private IPv4Settings ipv4 = new IPv4Settings();
        public IPv4Settings Ipv4 
        {
            get => ipv4;
            set
            {
                if (value == null)
                {
                    throw new NullReferenceException("No null allowed for IPv4Settings.");
                }
                ipv4 = value;
            }
        }
        private readonly IPv4SrvSettings ipv4Srv = new IPv4SrvSettings();
        public IPv4SrvSettings Ipv4Srv => ipv4Srv;

        public bool DhcpSrv { get; set; }
        #endregion
    }
}
