using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for functions which need to be added to a signal
    /// </summary>
    public interface IFunction
    {
        /// <summary>
        /// function which does convert value with function
        /// </summary>
        /// <param name="value">value from which will be calculated new one by function</param>
        /// <returns>value which is function result</returns>
        Value Calculate(Value value);

        /// <summary>
        /// function which does convert value with function
        /// </summary>
        /// <param name="value">value from which will be calculated new one by function</param>
        /// <returns>value which is result of invert function</returns>
        Value Invert(Value value);
    }
}
