using System;

namespace DE.Velmerix.UniConf.Base.Helpers
{
    /// <summary>
    /// tiny helpers to handle enums -> strings and vice verse
    /// note that apparently .ToString() on enums is globalized...
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        /// tries to parse the string into an enum type t, returns defVal, if it fails,
        /// NOT case sensitive
        /// </summary>
        public static T ToEnum<T>(this string value, T defVal = default(T), bool ignoreCase = true) where T : struct
        {
            try
            {
                // Names, comma lists and numeric strings parse, even for undefined values. Null,
                // empty or unknown input returns defVal.
                return (T)Enum.Parse(typeof(T), value, ignoreCase);
            }
            catch
            {
            }

            return defVal;
        }

        /// <summary>
        /// invariant enum to string
        /// </summary>
        public static string ToEnumString<T>(this T value) where T : struct
        {
            try
            {
                // Returns the constant name, or the number for an undefined value.
                return value.ToString();
            }
            catch
            {
            }

            return string.Empty;
        }
    }
}
