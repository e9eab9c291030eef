using System;
using System.Text;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// Generates a 16-bit CRC (not to be confused with CRC-16).
    /// Source credit: A painless guide to CRC error detection algorithms
    /// </summary>
    class Crc16
    {
        internal const UInt16 InitVector = 0x4353;

        static UInt16[] table;

        static Crc16()
        {
            table = new UInt16[256];
            // Each table entry is the XOR of polys[j] for every set bit j of its index, so
            // table[3] = polys[0] ^ polys[1] and table[0] = 0.
            UInt16[] polys = { 0xC0C1, 0xC181, 0xC301, 0xC601, 0xCC01, 0xD801, 0xF001, 0xA001 };

            for (UInt16 i = 0; i < 256; i++)
            {
                UInt16 crc = 0;
                UInt16 c = i;
                for (byte j = 0; c != 0; j++, c >>= 1)
                {
                    if ((c & 0x0001) != 0)
                        crc ^= polys[j];
                }

                table[i] = crc;
            }
        }

        internal static ushort ComputeChecksum(byte[] data)
        {
            return ComputeChecksum(data, 0, data.Length, InitVector);
        }

        /// <summary>
        /// An offset past the end gives a negative length, so the loop is skipped and InitVector is
        /// returned.
        /// </summary>
        internal static ushort ComputeChecksum(byte[] data, int offset)
        {
            return ComputeChecksum(data, offset, data.Length - offset, InitVector);
        }

        /// <summary>
        /// Computes a checksum of a bytearray.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        internal static ushort ComputeChecksum(byte[] data, int offset, int length, ushort crc)
        {
            // Only checksum carries state between bytes, so passing a previous result as crc
            // continues it: two calls over consecutive ranges equal one call over both.
            UInt16 checksum = crc;

            //do not forget!!! condition is "less then"  - end index excluded
            for (int i = offset; i < offset + length; ++i)
            {
                //This code is suggested by ReSharper and was compared to compiled output. The resulting code is well optimized
                int index = (data[i] ^ checksum) & 0xFF;
                checksum = (UInt16)(table[index] ^ (checksum >> 8));
            }
            
            return checksum;
        }

        internal static byte[] ComputeChecksumBytes(byte[] data)
        {
            return BitConverter.GetBytes(Crc16.ComputeChecksum(data));
        }
    }
}
