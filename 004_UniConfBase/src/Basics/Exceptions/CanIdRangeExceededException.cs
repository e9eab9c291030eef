using System;

namespace DE.Velmerix.UniConf.Base.Basics.Exceptions
{
    /// <summary>
    /// No CAN identifier is left in the ranges given for the messages to create.
    /// </summary>
    [Serializable]
    public class CanIdRangeExceededException : Exception
    {
        /// <summary>
        /// The message is fixed and names neither the range nor the message concerned.
        /// </summary>
        public CanIdRangeExceededException()
            : base("The CAN identifier range is exhausted.")
        {
        }
    }
}
