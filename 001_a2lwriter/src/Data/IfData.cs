/*
 * Abstract base for element data that subclasses parse from a node.
 */
namespace DE.Velmerix.Parser.A2L.Data
{
    public abstract class IfData : AbstractElement
    {
        internal abstract void Parse(A2LNode node);
    }
}
