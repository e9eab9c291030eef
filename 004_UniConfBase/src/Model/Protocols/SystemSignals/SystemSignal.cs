/*
 * A CAN signal type that adds no members of its own.
 */
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals
{
    public class SystemSignal : CanSignal
    {
        public SystemSignal()
        {
        }
    }
}
