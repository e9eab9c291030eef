/*
 * Modem port type that adds no members to ModemPort.
 */
namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class UsbPort : ModemPort
    {
        public UsbPort()
           
        {
          
        }
    }
}
