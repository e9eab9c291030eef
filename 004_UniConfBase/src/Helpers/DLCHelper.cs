/*
 * Maps between CAN data length codes and payload byte counts, including the CAN FD sizes of 12 to
 * 64 bytes for codes 9 to 15.
 */
using System;

namespace DE.Velmerix.UniConf.Base.Helpers
{
    public static class DLC
    {
        public static int FromLen(uint dl)
        {
            // Lengths between FD sizes round up to the next code, e.g. 10 bytes gives code 9 (12
            // bytes), and anything above 48 gives 15.
            if (dl <= 8) return (int)dl;
            else if (dl <= 12) return 9;
            else if (dl <= 16) return 10;
            else if (dl <= 20) return 11;
            else if (dl <= 24) return 12;
            else if (dl <= 32) return 13;
            else if (dl <= 48) return 14;
            return 15;
        }

        public static uint ToLen(int dlc, bool remote, bool fd)
        {
            if (remote)
                return 0;

            if (dlc < 0) dlc = 0;

            // Without FD, codes 9 to 15 still mean 8 bytes.
            if (!fd || dlc <= 8)
                return (uint)Math.Min(8, dlc);

            switch (dlc)
            {
                case 9: return 12;
                case 10: return 16;
                case 11: return 20;
                case 12: return 24;
                case 13: return 32;
                case 14: return 48;
                default: return 64;
            }
        }
    }
}
