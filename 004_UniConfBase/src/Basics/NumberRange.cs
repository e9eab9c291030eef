using System;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// A range of values from <see cref="Min"/> to <see cref="Max"/>, both included.
    /// </summary>
    [Serializable]
    public class Range<T>
    {
        /// <summary>The lowest value of the range.</summary>
        public T Min { get; set; }

        /// <summary>The highest value of the range.</summary>
        public T Max { get; set; }
    }

    /// <summary>
    /// A range of unsigned numbers (e.g. CAN identifiers).
    /// </summary>
    [Serializable]
    public class NumberRange : Range<uint>
    {
    }
}
