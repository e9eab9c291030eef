using System;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Represents the replace error information
    /// which are send to <see cref="UniConfig.ReplaceError"/> event.
    /// </summary>
    public class ReplaceErrorEventArgs : EventArgs
    {
        // Backfield
        private object affected;

        // Backfield
        private object affectedReplacement;

        // Backfield
        private object cause;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplaceErrorEventArgs"/> class.
        /// </summary>
        public ReplaceErrorEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplaceErrorEventArgs"/> class.
        /// </summary>
        /// <param name="cause">The cause.</param>
        /// <param name="affectedReplacement">The affected replacement.</param>
        public ReplaceErrorEventArgs(object cause, object affectedReplacement)
        {
            // This overload leaves Affected null, so handlers must cope with an error that has no
            // affected object.
            this.cause = cause;
            this.affectedReplacement = affectedReplacement;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplaceErrorEventArgs"/> class.
        /// </summary>
        /// <param name="cause">The cause.</param>
        /// <param name="affected">The affected.</param>
        /// <param name="affectedReplacement">The affected replacement.</param>
        public ReplaceErrorEventArgs(object cause, object affected, object affectedReplacement)
        {
            // All three values are stored as given, with no null checks, so any of them may be
            // null.
            this.cause = cause;
            this.affected = affected;
            this.affectedReplacement = affectedReplacement;
        }

        /// <summary>
        /// Gets or sets the affected.
        /// </summary>
        /// <value>The affected.</value>
        public object Affected
        {
            get { return this.affected; }
            set { this.affected = value; }
        }

        /// <summary>
        /// Gets or sets the affected replacement.
        /// </summary>
        /// <value>The affected replacement.</value>
        public object AffectedReplacement
        {
            get { return this.affectedReplacement; }
            set { this.affectedReplacement = value; }
        }

        /// <summary>
        /// Gets or sets the cause.
        /// </summary>
        /// <value>The cause.</value>
        public object Cause
        {
            // Every property has a public setter. All handlers of one raised event share this
            // instance, so a value one handler changes is what later handlers see.
            get { return this.cause; }
            set { this.cause = value; }
        }
    }
}
