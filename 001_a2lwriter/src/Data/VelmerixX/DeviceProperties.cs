/*
 * Reads the DEVICEPROPS keyword group inside a DEVICE node: the four tokens after the keyword give
 * the hardware revision, firmware version, capability bits and special properties.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class DeviceProperties : AbstractElement
    {
        internal const string A2lName = "DEVICEPROPS";

        private const int MinTokenNumber = 4;

        private const int TokenPosHwRev = 0;
        private const int TokenPosFwVer = 1;
        private const int TokenPosCaps = 2;
        private const int TokenPosSpecials = 3;

        internal DeviceProperties()
        {
        }

        public ulong HWRev { get; internal set; }

        public ulong FWVersion { get; internal set; }

        public ulong Capabilities { get; internal set; }

        public uint SpecialProperties { get; internal set; }
        internal int Parse(System.Collections.Generic.List<Token> token, int start)
        {
            var i = start + 1;
            // token.Count - start - 1 is the number of tokens after the keyword. If there are
            // fewer than four, the object is flagged and start is returned.
            if (token.Count - start - 1 < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            // The post-increments read start+1 through start+3; the fourth value is read at
            // start+4 without incrementing.
            if (token[i++].TryParse(out ulong rev))
                HWRev = rev;
            else
                HasError = true;

            if (token[i++].TryParse(out ulong  version))
                FWVersion = version;
            else
                HasError = true;

            if (token[i++].TryParse(out ulong caps))
                Capabilities = caps;
            else
                HasError = true;

            if (token[i].TryParse(out uint special))
                SpecialProperties = special;
            else
                HasError = true;
            // Returns start + 4, the last value token. For example, a keyword at 12 returns 16,
            // and Device's loop increment then moves to 17.
            return i;
        }
    }
}
