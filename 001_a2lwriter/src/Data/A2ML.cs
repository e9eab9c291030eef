/*
 * Holds A2ML data; its Parse ignores the node it is given.
 */
namespace DE.Velmerix.Parser.A2L.Data
{
    public class A2ML
    {
        internal A2ML()
        { }

        internal virtual void Parse(A2LNode meta)
        {
        }
    }
}
