/*
 * Base for parsed elements: an error flag and a skip flag, both settable only inside the assembly
 * and readable by callers.
 */
namespace DE.Velmerix.Parser.A2L.Data
{
    public abstract class AbstractElement : IElement
    {
        private bool error;
        private bool skip;

        internal AbstractElement()
        { }

        public virtual bool HasError
        {
            get { return this.error; }
            internal set { this.error = value; }
        }

        public virtual bool Skip
        {
            get { return this.skip; }
            internal set { this.skip = value; }
        }
    }
}
