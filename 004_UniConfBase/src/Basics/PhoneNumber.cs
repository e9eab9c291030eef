using System.Text.RegularExpressions;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// Checks of telephone numbers (SIM card settings).
    /// </summary>
    public static class PhoneNumber
    {
        /// <summary>An optional '+', then digits, which may be grouped by blanks, '-' or '/'.</summary>
        private static readonly Regex Pattern = new Regex(@"^\+?[0-9]+([ \-/]?[0-9]+)*$");

        /// <summary>
        /// Tells whether a text is a telephone number; an empty text stands for "no number" and is valid.
        /// </summary>
        public static bool IsValid(string number)
        {
            // Null is invalid, while an empty text means no number.
            if (number == null)
            {
                return false;
            }
            // Separators stand only singly between digit groups: '+12 345-678' is valid, while
            // '12--3', a lone '+' or a trailing '-' are not.
            return number.Length == 0 || Pattern.IsMatch(number);
        }
    }
}
