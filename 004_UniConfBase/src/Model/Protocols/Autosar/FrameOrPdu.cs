/*
 * A series that stands for a frame or PDU and exposes the PDUs it contains.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
    /// <summary>
    /// Frame-Interface
    /// </summary>
    public interface IFrameOrPdu : ISeries
    {
        IList<Autosar.Pdu> ContainedPdus { get; }
    }
}
