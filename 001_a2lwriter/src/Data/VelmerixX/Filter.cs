/*
 * Reads a FILTER keyword group for a channel: the two tokens after the keyword give the filter
 * type and its frequency.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class Filter : AbstractElement
    {
        private const int MinTokenNumber = 2;
        
        internal Filter()
        {
        }

        public uint FilterType { get; internal set; }
        public ulong Frequency { get; internal set; }

        internal int Parse(System.Collections.Generic.List<Token> token, int start)
        {
            var i = start +1;
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            if (token[i++].TryParse(out uint ft))
                FilterType = ft;
            else
                HasError = true;

            if (token[i].TryParse(out ulong freq))
                Frequency = freq;
            else
                HasError = true;
            // i is start + 2, the frequency token. For a keyword at 9 the method returns 11, and
            // Channel's loop resumes at 12.
            return i;
        }
    }
}
