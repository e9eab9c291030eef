/*
 * Base for value functions: subclasses supply Calculate and its reverse mapping Invert, each
 * taking one Value.
 */
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.Functions
{
    public abstract class AbstractFunction : IFunction
    {
        protected AbstractFunction()
        {
        }

        public abstract Value Calculate(Value value);

        public abstract Value Invert(Value value);
    }
}
