using System.ComponentModel;

namespace DE.Velmerix.UniConf.Base.Storage.Events {
    /// <summary>
    /// Event arguments are passed in storage events.
    /// </summary>
    /// <seealso cref="System.ComponentModel.CancelEventArgs" />
    public class StorageEventArgs : CancelEventArgs {
        /// <summary>
        /// Create new event arguments for storage events.
        /// </summary>
        internal StorageEventArgs() : base() {
        }
    }
}
