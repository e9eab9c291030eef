namespace DE.Velmerix.UniConf.Base.Storage.Events {
    /// <summary>
    /// Event indicating a erroronous element.
    /// </summary>
    public class ErrorEventArgs : StorageEventArgs {
        private string error;
        private string file;
        private uint line;

        /// <summary>
        /// Create new error event.
        /// </summary>
        internal ErrorEventArgs() {
            // Both start empty rather than null, and File keeps this by mapping null to empty.
            // Line stays 0 until it is set.
            this.error = string.Empty;
            this.file = string.Empty;
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string Error {
            get => this.error;
            internal set => this.error = value;
        }

        /// <summary>
        /// Gets the file that contains the error.
        /// </summary>
        /// <value>
        /// The file.
        /// </value>
        public string File {
            get => this.file;
            internal set {
                // Null becomes empty, so handlers can read File without a null check.
                if (value != null) {
                    this.file = value;
                }
                else {
                    this.file = string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the line of the error.
        /// </summary>
        /// <value>
        /// The line.
        /// </value>
        public uint Line {
            get => this.line;
            internal set => this.line = value;
        }
    }
}
