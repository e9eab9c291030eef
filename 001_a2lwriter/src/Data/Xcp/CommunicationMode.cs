/*
 * Abstract base for the Block and Interleaved communication modes; its internal constructor keeps
 * subclasses inside this assembly.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public abstract class CommunicationMode
    {
        internal CommunicationMode() { }
    }
}
