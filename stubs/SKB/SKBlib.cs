// Stands in for the maker's seed-key library SKB (SKB.Lib.SKBlib), which is not available here:
// a seed-key library read from the bytes of its file and handed out again as the module bytes the
// logger configuration stores (Rec09Creator.WriteLibrary).
using System;

namespace SKB.Lib
{
    /// <summary>A seed-key library taken from the bytes of its file.</summary>
    public class SKBlib
    {
        private readonly byte[] code;

        private SKBlib(byte[] code)
        {
            this.code = code;
        }

        /// <summary>Takes a seed-key library from the bytes of its file (a copy of them).</summary>
        public static SKBlib Import(byte[] code)
        {
            return new SKBlib(code != null ? (byte[])code.Clone() : new byte[0]);
        }

        /// <summary>Hands out the library's module bytes; false when the library holds none.</summary>
        public bool Export(ref byte[] code)
        {
            if (this.code.Length == 0)
            {
                return false;
            }

            code = (byte[])this.code.Clone();
            return true;
        }
    }
}
