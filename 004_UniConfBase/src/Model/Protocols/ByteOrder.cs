/*
 * Byte order of protocol values; None is zero, the default.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols
{
    public enum ByteOrder
    {
        None,
        MsbFirst,
        LsbFirst,
    }
}
