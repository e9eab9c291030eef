/*
 * Bus type marker for EtherCAT, identified by its BUS_ETHERCAT keyword.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.BusTypes
{
    public class Ethercat : BusType
    {
        internal const string A2lName = "BUS_ETHERCAT";

        internal Ethercat()
        {
        }
    }
}
