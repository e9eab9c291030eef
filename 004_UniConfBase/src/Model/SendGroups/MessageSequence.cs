using System.Collections.ObjectModel;

namespace DE.Velmerix.UniConf.Base.Model.SendGroups
{
    /// <summary>
    /// Represent a message sequence class
    /// </summary>
    public class MessageSequence
    {
        private bool active;
        /// <summary>
        /// A new sequence is interruptible and inactive until told otherwise.
        /// </summary>
        private bool interruptible = true;
        private Collection<CanSendMessage> messages;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageSequence"/> class.
        /// </summary>
        public MessageSequence()
        {
            // Messages has no setter, so this one collection is edited in place for the whole life
            // of the sequence.
            this.messages = new Collection<CanSendMessage>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MessageSequence"/> is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        public bool Active
        {
            get { return this.active; }
            set { this.active = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is interruptible.
        /// </summary>
        /// <value><c>true</c> if interruptible; otherwise, <c>false</c>.</value>
        public bool Interruptible
        {
            get { return this.interruptible; }
            set { this.interruptible = value; }
        }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        public Collection<CanSendMessage> Messages
        {
            get { return this.messages; }
        }

        /// <summary>
        /// Gets or sets the rate.
        /// </summary>
        /// <value>The rate.</value>
        public uint Rate { get; set; }
    }
}
