/*
 * Empty abstract base for the bus kinds that Bus stores in BusType.
 */
using log4net;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public abstract class BusType : AbstractElement
    {
        internal BusType()
        {
        }
    }
}
