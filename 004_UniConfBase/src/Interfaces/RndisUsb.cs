/*
 * Interface type that inherits every setting from NetworkDataInterface and adds none.
 */
namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class RndisUsb : NetworkDataInterface
    {
        public RndisUsb()
        {
        }
    }
}
