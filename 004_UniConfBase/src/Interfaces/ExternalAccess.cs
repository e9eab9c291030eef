/*
 * Modem port type that inherits every member from ModemPort and adds none.
 */
namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class ExternalAccess : ModemPort
    {
        public ExternalAccess()
        {
        }
    }
}
