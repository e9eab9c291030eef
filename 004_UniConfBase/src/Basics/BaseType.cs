namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// The base type of a value (see <see cref="VelmerixValueType"/>).
    /// </summary>
    public enum BaseType
    {
        /// <summary>Unsigned value, held as ulong.</summary>
        Unsigned,

        /// <summary>Signed value, held as long.</summary>
        Integer,

        /// <summary>Floating point value, held as double.</summary>
        Decimal,

        /// <summary>Constant value.</summary>
        Constant
    }
}
