using System;

namespace DE.Velmerix.UniConf.Base.Basics.Exceptions
{
    /// <summary>
    /// An object is not of a type the code expects at this place.
    /// </summary>
    [Serializable]
    public class UnexpectedTypeException : Exception
    {
        /// <summary>
        /// Gives a fixed message; use the other constructor to say which type was found.
        /// </summary>
        public UnexpectedTypeException()
            : base("Unexpected type.")
        {
        }

        public UnexpectedTypeException(string message)
            : base(message)
        {
        }
    }
}
