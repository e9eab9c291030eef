/*
 * Holds a version as separate major and minor numbers and converts them between three forms: a
 * packed 16-bit value with major in the high byte and minor in the low byte, a float such as 1.25,
 * and hexadecimal text with one or two digits for major. The string constructor swallows parse
 * errors, and so does the string Compare overload through it, so a malformed string behaves as
 * 0.00. Comparison orders by major, then by minor. The equality operators, Equals and GetHashCode
 * all rest on the same two fields.
 */
using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// Version string helper class operating on strings in the form major.[minor]
    /// </summary>
    public class VelmerixVersion
    {
        private const uint MajorMask = 0xff00;
        private const uint MinorMask = 0xff;
        /// <summary>
        /// Major is shown in plain hex and minor as two hex digits: major 1, minor 2 gives "1.02",
        /// and minor 0x1A gives "1.1A".
        /// </summary>
        private const string FormatVersion = "{0:X}.{1:X2}";
        uint major;
        uint minor;

        /// <summary>
        /// an unassigned version is 00.00 
        /// </summary>
        public VelmerixVersion()
        {
        }

        /// <summary>
        /// Parses with the two-digit rules; any ArgumentException from bad or overflowing text is
        /// swallowed, leaving 00.00.
        /// </summary>
        public VelmerixVersion( string version )
        {
            try {
                VersionString2Dig = version;
            }
            catch( ArgumentException)
            {
            }
        }

        public VelmerixVersion( ushort version )
        {
            // The low byte is minor and the high byte is major: 0x0102 gives major 1, minor 2.
            minor = MinorMask & version;
            major = (MajorMask & version) >> 8;
        }

        public uint Major
        {
            get { return major; }
            set { major = value; }
        }

        public uint Minor
        {
            get { return minor; }
            set { minor = value; }
        }

        public float VersionFloat
        {
            // Minor is read as hundredths, e.g. major 1, minor 25 gives 1.25.
            get { return major + minor/100.0f; }
            set
            {
                if (value > 0)
                {
                   major = (uint)value;
                   // The whole part becomes major and the next two decimal digits become minor:
                   // 1.25 gives major 1 and minor 125 - 100 = 25. Zero and negative values are
                   // rejected below.
                   minor = (uint)(value * 100) - major * 100;
                }
                else
                {
                    MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }
            }
        }

        /// <summary>
        /// major and minor are restricted to 8bit each
        /// </summary>
        public ushort VersionInt
        {
            get
            {
                // Major 1, minor 2 packs to (1 << 8) + 2 = 0x0102 = 258; the ushort cast keeps
                // only the low 16 bits.
                return (ushort)((major << 8) + minor);
            }
            set
            {
                major = (uint)((value & MajorMask) >> 8);
                minor = value & MinorMask;
            }
        }

        /// <summary>
        /// one digit hex: 1.##
        /// </summary>
        public string VersionString
        {
            get { return string.Format(System.Globalization.CultureInfo.InvariantCulture, FormatVersion, major, minor); }
            set 
            {
                try
                {
                    // Parts after the second are ignored, so "1.2.3" sets 1.02. Five or more parts
                    // throw FormatException, which is rethrown as ArgumentException.
                    string[] versionArray = value.Split(new char[] { '.' });
                    if (versionArray.Length < 1 || versionArray.Length > 4)
                    {
                        // zero or more then four numbers are not allowed
                        throw new System.FormatException();
                    }

                    // Both parts are parsed as hex, so "1.10" means minor 0x10 = 16, not ten.
                    major = uint.Parse(versionArray[0], 
                                       System.Globalization.NumberStyles.HexNumber,
                                       System.Globalization.CultureInfo.InvariantCulture);
                    if (versionArray.Length > 1)
                    {
                        minor = uint.Parse(versionArray[1], 
                                           System.Globalization.NumberStyles.HexNumber,
                                           System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                       // A bare major such as "3" gives minor 0.
                       minor = 0;
                    }
                }
                catch (System.ArgumentNullException)
                {
                    throw new System.ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
                catch (System.FormatException)
                {
                    // Format and overflow errors, such as a non-hex part or a value too large for
                    // uint, surface as ArgumentException carrying the setter's name.
                    System.Reflection.MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new System.ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }
                catch (System.OverflowException)
                {
                    System.Reflection.MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new System.ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }
            
            }
        }

        /// <summary>
        /// 2 digit hex: 01.##
        /// </summary>
        public string VersionString2Dig
        {
            // Both parts are written as two hex digits: major 1, minor 2 gives "01.02".
            get { return major.ToString("X2", System.Globalization.CultureInfo.InvariantCulture)
                       + "."
                       + minor.ToString("X2", System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                try
                {
                    string[] versionArray = value.Split(new char[] { '.' });
                    if (versionArray.Length < 1 || versionArray.Length > 4)
                    {
                        // zero or more then four numbers are not allowed
                        throw new System.FormatException();
                    }

                    // The "00" prefix lets an empty major, as in ".5", parse as 0 instead of
                    // failing.
                    major = uint.Parse("00" + versionArray[0], 
                                       System.Globalization.NumberStyles.HexNumber,
                                       System.Globalization.CultureInfo.InvariantCulture);
                    if (versionArray.Length > 1)
                    {
                        string subver = versionArray[1];
                        // A one-digit minor is read as the high digit: "1.5" gives minor 0x50 =
                        // 80, which displays as "01.50".
                        if (subver.Length < 2)
                        {
                            subver = subver + "0";
                        }

                        minor = uint.Parse(subver, 
                                           System.Globalization.NumberStyles.HexNumber,
                                           System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        minor = 0;
                    }
                }
                catch (System.ArgumentNullException)
                {
                    throw new System.ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
                catch (System.FormatException)
                {
                    System.Reflection.MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new System.ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }
                catch (System.OverflowException)
                {
                    System.Reflection.MethodBase method = System.Reflection.MethodInfo.GetCurrentMethod();
                    throw new System.ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }
            }
        }

        /// <summary>
        /// compares the two version strings
        /// </summary>
        /// <param name="ver1"></param>
        /// <param name="ver2"></param>
        /// <returns>1 if V1 > V2. 0 if equal, -1 on V1 < V2</returns>
        public static int Compare(string ver1, string ver2)
        {
            // Strings that cannot be parsed become 00.00 through the constructor, so they compare
            // equal to each other and to "0.0".
            VelmerixVersion ver1Velmerix = new VelmerixVersion(ver1);
            VelmerixVersion ver2Velmerix = new VelmerixVersion(ver2);

            return Compare(ver1Velmerix, ver2Velmerix);
        }

        public static int Compare(VelmerixVersion ver1, VelmerixVersion ver2)
        {
            // Major decides first, and minor matters only when the majors are equal, e.g. 2.00 is
            // greater than 1.FF.
            if (ver1.major != ver2.major)
            {
                return (ver1.major < ver2.major) ? -1 : 1;
            }

            if (ver1.minor != ver2.minor)
            {
                return (ver1.minor < ver2.minor) ? -1 : 1;
            }

            return 0;
        }

        public static bool operator <(VelmerixVersion ver1, VelmerixVersion ver2)
        {
            // Any null operand makes < and > return false, so two nulls are neither less nor
            // greater.
            if ((object)ver1 == null || (object)ver2 == null)
            {
                return false;
            }
            return Compare(ver1, ver2) < 0;
        }

        public static bool operator >(VelmerixVersion ver1, VelmerixVersion ver2)
        {
            if ((object)ver1 == null || (object)ver2 == null)
            {
                return false;
            }
            return Compare(ver1, ver2) > 0;
        }

        public static bool operator ==(VelmerixVersion ver1, VelmerixVersion ver2)
        {
            // The same reference, including both being null, counts as equal; a single null does
            // not.
            if ((object)ver1 == (object)ver2)
            {
                return true;
            }

            if ((object)ver1 == null || (object)ver2 == null)
            {
                return false;
            }

            return Compare(ver1, ver2) == 0;
        }

        public static bool operator !=(VelmerixVersion ver1, VelmerixVersion ver2)
        { return !(ver1 == ver2); }

        public override bool Equals(System.Object obj)
        {
            // Only VelmerixVersion instances can be equal; any other type, including a version
            // string, gives false.
            if (obj is VelmerixVersion)
                return (this == ((VelmerixVersion)obj));
            return false;
        }

        /// <summary>
        /// good enough
        /// </summary>
        public override int GetHashCode()
        {
            // Equal versions share major and minor, so they hash alike; e.g. major 1, minor 2
            // hashes to 102.
            return (int)(100 * major + minor);
        }
    }
}
