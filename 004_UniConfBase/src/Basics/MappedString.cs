using System;
using System.Text;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// A secret text (password, key) that is stored in files only in its mapped form.
    /// The mapped form is the text's UTF-8 bytes mixed with a fixed key stream, followed by
    /// a check byte, in Base64; <see cref="SetMappedText"/> reads back what
    /// <see cref="GetMappedText"/> writes and refuses other texts.
    /// </summary>
    [Serializable]
    public class MappedString
    {
        /// <summary>
        /// Changing this key or the mixing in Map makes every stored mapped text unreadable, since
        /// SetMappedText then fails the check byte.
        /// </summary>
        private static readonly byte[] MapKey = Encoding.ASCII.GetBytes("UniConf.Base.MappedString");

        /// <summary>
        /// Throws on invalid byte sequences, so a bad mapped text fails instead of yielding
        /// replacement characters.
        /// </summary>
        private static readonly UTF8Encoding StrictUtf8 = new UTF8Encoding(false, true);

        private string text = string.Empty;

        /// <summary>
        /// Sets the plain text.
        /// </summary>
        public void SetText(string plainText)
        {
            text = plainText ?? string.Empty;
        }

        /// <summary>
        /// Sets the text from its mapped form.
        /// </summary>
        /// <returns>false if <paramref name="mappedText"/> is no mapped text; the text is then unchanged.</returns>
        public bool SetMappedText(string mappedText)
        {
            if (mappedText == null)
            {
                return false;
            }
            // An empty mapped text stands for an empty text; GetMappedText writes it without a
            // check byte.
            if (mappedText.Length == 0)
            {
                text = string.Empty;
                return true;
            }

            byte[] mapped;
            try
            {
                mapped = Convert.FromBase64String(mappedText);
            }
            catch (FormatException)
            {
                return false;
            }
            // At least one byte is needed: the last is the check byte, the rest is the mixed text.
            if (mapped.Length < 1)
            {
                return false;
            }

            // Map is its own inverse, so applying it to all but the check byte restores the UTF-8
            // bytes.
            byte[] plain = Map(mapped, mapped.Length - 1);
            if (mapped[mapped.Length - 1] != CheckByte(plain))
            {
                return false;
            }

            try
            {
                text = StrictUtf8.GetString(plain);
            }
            catch (ArgumentException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the mapped form of the text.
        /// </summary>
        /// <returns>true if the text could be mapped.</returns>
        public bool GetMappedText(out string mappedText)
        {
            if (text.Length == 0)
            {
                mappedText = string.Empty;
                return true;
            }

            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] mapped = new byte[plain.Length + 1];
            Array.Copy(Map(plain, plain.Length), mapped, plain.Length);
            mapped[plain.Length] = CheckByte(plain);
            mappedText = Convert.ToBase64String(mapped);
            return true;
        }

        /// <summary>
        /// Gets the text as bytes (UTF-8), as the logger takes it.
        /// </summary>
        /// <returns>true if the text could be converted.</returns>
        public bool GetMappedBin(out byte[] bin)
        {
            // These are the plain UTF-8 bytes; the key stream is not applied here.
            bin = Encoding.UTF8.GetBytes(text);
            return true;
        }

        /// <summary>
        /// Gets the length of the text in bytes (see <see cref="GetMappedBin"/>).
        /// </summary>
        public int GetBinaryLength()
        {
            return Encoding.UTF8.GetByteCount(text);
        }

        /// <summary>
        /// A null string gives a null MappedString, not an empty one.
        /// </summary>
        public static implicit operator MappedString(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }
            var result = new MappedString();
            result.SetText(plainText);
            return result;
        }

        public static explicit operator string(MappedString mappedString)
        {
            return mappedString?.text;
        }

        /// <summary>
        /// Mixes the first <paramref name="count"/> bytes with the key stream (its own inverse).
        /// </summary>
        private static byte[] Map(byte[] data, int count)
        {
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++)
            {
                // Byte i is mixed with key byte i modulo the key length and with i*7 cut to eight
                // bits, e.g. i = 40 gives 280, that is 0x18.
                result[i] = (byte)(data[i] ^ MapKey[i % MapKey.Length] ^ (byte)(i * 7));
            }
            return result;
        }

        private static byte CheckByte(byte[] plain)
        {
            int sum = 0x5A;
            foreach (byte b in plain)
            {
                // Rotates sum left by one bit within eight bits before adding the next byte, e.g.
                // 0x5A becomes 0xB4.
                sum = ((sum << 1) | (sum >> 7)) & 0xFF;
                sum ^= b;
            }
            return (byte)sum;
        }
    }
}
