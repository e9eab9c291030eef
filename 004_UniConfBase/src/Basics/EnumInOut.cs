using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// methods to convert enums to and from extended enums, i.e. made of string + description attribute.
    /// The method provided in this class convert the enum into the specific string and vice verse.    
    /// </summary>
    public static class EnumInOut
    {
        /// <summary>
        /// serarch for en string containing the description interpreted as enum 
        /// and converts it vice verse.
        /// </summary>
        public static bool TryParse<T>(string extval, out T val) where T : struct
        {
            val = default(T);

            try
            {
                // Only fields of type T are named enum constants; the instance field that holds
                // the underlying value is skipped.
                foreach (FieldInfo fi in typeof(T).GetFields())
                {
                    if (fi.FieldType == typeof(T))
                    {
                        object[] attrs = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        if (attrs.Length > 0)
                        {
                            // Only the first DescriptionAttribute counts. The comparison is
                            // case-sensitive and uses invariant culture.
                            if (String.Compare(((DescriptionAttribute)attrs[0]).Description, extval, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                val = (T)fi.GetValue(null);
                                return true;
                            }
                        }
                    }
                }
            }
            catch 
            {
            }

            // Reached when no description matches or reflection throws; val stays default(T).
            return false;
        }


        /// <summary>
        /// returns the description field of the value or the value itself. It it is not an enum or does not 
        /// have a description the value is returned as a string.
        /// </summary>
        public static string GetDescription<T>(this T val) where T : struct
        {
            foreach (var fi in typeof(T).GetFields())
            {
                if (fi.FieldType == typeof(T))
                {
                    var attrs = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if (attrs.Length > 0)
                    {
                        // If several described constants share a value, the first one in field
                        // order wins.
                        if (((T)fi.GetValue(null)).Equals(val))
                        {
                            return ((DescriptionAttribute)attrs[0]).Description;
                        }
                    }
                }
            }

            // Values without a description, and non-enum structs, fall back to ToString.
            return val.ToString();
        }

    }
}
