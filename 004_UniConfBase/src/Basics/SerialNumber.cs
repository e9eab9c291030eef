using System.IO;
using System.Linq;
using System.Text;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// Helpers for logger serial numbers.
    /// </summary>
    public static class SerialNumber
    {
        /// <summary>
        /// Gets the serial number as it is used in directory and file names (logger directory, DAT_/LOG_ files):
        /// without surrounding blanks and the leading zeros the logger model pads it with,
        /// characters that may not stand in a file name replaced by '_'.
        /// </summary>
        public static string GetFileSerNo(string serNo)
        {
            // Null counts as empty; blanks are trimmed before zeros, e.g. ' 000123 ' gives '123'.
            string trimmed = (serNo ?? string.Empty).Trim().TrimStart('0');
            // All zeros or an empty text gives '0', so the name is never empty.
            if (trimmed.Length == 0)
            {
                return "0";
            }

            // GetInvalidFileNameChars differs by platform; the fixed characters added here make
            // the names the same everywhere.
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            var result = new StringBuilder(trimmed.Length);
            foreach (char c in trimmed)
            {
                result.Append(invalid.Contains(c) || char.IsControl(c) ? '_' : c);
            }
            return result.ToString();
        }
    }
}
