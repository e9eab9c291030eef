using System;
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Storage.Events {
    /// <summary>
    /// Decision event fired by the storage.
    /// </summary>
    public class DecisionEventArgs : StorageEventArgs {
        private string choice;

        /// <summary>
        /// Create new event.
        /// </summary>
        internal DecisionEventArgs() {
            // Options starts empty, so Choice cannot be set until options have been added.
            this.Options = new List<string>();
        }

        /// <summary>
        /// Gets or sets the users choice.
        /// </summary>
        /// <value>
        /// The users choice.
        /// </value>
        public string Choice {
            get => this.choice;
            set {
                // Only a value already in Options is accepted, so Options must be filled first.
                // Anything else throws and keeps the previous choice; null is accepted only if
                // Options holds null.
                if (this.Options.Contains(value)) {
                    this.choice = value;
                }
                else {
                    throw Basics.Exceptions.ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Gets the questing that needs to be answered.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; internal set; }

        /// <summary>
        /// Gets the avaiable choices.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public IList<string> Options { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance was decided.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance was decided; otherwise, <c>false</c>.
        /// </value>
        public bool Decided { get; set; }
    }
}
