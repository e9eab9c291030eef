/*
 * Holds an on/off switch plus a set of name parts as bit flags; flags combine with OR, so
 * SourceName | Device gives 5.
 */
namespace DE.Velmerix.UniConf.Base.Model
{
    using System;

    public class SignalNameDecoration
    {
        [Flags]
        public enum eFeatures
        {
            None = 0,
            SourceName = 1,
            SourceDBName = 2,
            Device = 4,
            Message = 8,
            Module = 0x10
        }

        public bool Active { get; set; }

        public eFeatures Features { get; set; }
    }
}
