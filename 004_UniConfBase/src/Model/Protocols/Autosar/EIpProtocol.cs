/*
 * IP transport protocol choice, with Unknown as the default zero value.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
    public enum EIpProtocol
    {
        Unknown,
        Tcp,
        Udp,
    }
}
