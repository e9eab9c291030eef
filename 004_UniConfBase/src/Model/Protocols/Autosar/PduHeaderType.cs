/*
 * PDU header kinds; LongHeader is zero and therefore the default value.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
    public enum ePduHeaderType
    {
        LongHeader,
        ShortHeader,
        NoHeader
    }
}
