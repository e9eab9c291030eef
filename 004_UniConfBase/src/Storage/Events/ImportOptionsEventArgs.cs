using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Storage.Events
{
    /// <summary>
    /// Event to sent additional import options.
    /// </summary>
    public class ImportOptionsEventArgs : StorageEventArgs
    {
        private Dictionary<string, string> options;

        /// <summary>
        /// Create new event arguments.
        /// </summary>
        public ImportOptionsEventArgs() {
            // Created once. The property has no setter, so entries are always added to this
            // instance. Keys compare with the default case-sensitive string comparer.
            this.options = new Dictionary<string, string>();
        }

        /// <summary>
        /// The additional import options.
        /// </summary>
        public Dictionary<string, string> Options
        {
            get { return this.options; }
        }
    }
}
