using System.Runtime.CompilerServices;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.SendGroups
{
    /// <summary>
    /// Class implements sequence as part structure of a <see cref="Basics.SendGroup">send
    /// group</see> containing the <see cref="Init">initial part</see>, a
    /// <see cref="Repeat">repeating part</see> and a <see cref="Finish">final part</see> of a
    /// send group.
    /// </summary>
    /// <remarks>
    /// Initial and finishing part of a sequence are optional. Only repeat-part must exist.
    ///
    /// They can be used to either configure a device (as in CAN) before the actual send
    /// sequence or to send a reset frame (CAN) after a measurement described as send group.
    /// </remarks>
    public class Sequence
    {
        #region attributes

        /// <summary>
        /// All three parts are created in the constructor. Only code in this assembly can replace
        /// them.
        /// </summary>
        private MessageSequence finish;

        private MessageSequence init;

        private LoggerInterface output;

        private MessageSequence repeat;

        #endregion attributes

        public Sequence()
                : base()
        {
            // Every part exists from the start, so callers can fill Init, Repeat or Finish without
            // null checks.
            this.init = new MessageSequence();
            this.repeat = new MessageSequence();
            this.finish = new MessageSequence();
        }

        /// <summary>
        /// Gets or sets the cycle delay of this send group. This value specifies the time
        /// which is to wait after repeating this send sequence in this group.
        /// </summary>
        /// <value>The cycle delay in &quot;ms&quot;</value>
        public uint CycleDelay { get; set; }

        /// <summary>
        /// Gets the <see cref="MessageSequence" /> that represents the ending sequence(finish)
        /// of this <see cref="Sequence"/>.
        /// </summary>
        public MessageSequence Finish
        {
            get => this.finish;

            // Callers outside the assembly edit the existing instance and never replace it.
            internal set => this.finish = value;
        }

        /// <summary>
        /// Gets the <see cref="MessageSequence" /> that represents the initial sequence(init)
        /// of this <see cref="Sequence"/>.
        /// </summary>
        public MessageSequence Init
        {
            get => this.init;

            internal set => this.init = value;
        }

        /// <summary>
        /// Represents if all send sequences in this group require an initial sequence.
        /// </summary>
        public bool InitRequired { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="LoggerInterface"/> with must be used to send the messages
        /// in this <see cref="Sequence"/>.
        /// </summary>
        public LoggerInterface Output
        {
            get => this.output;

            // No null check is made. Output stays null until it is assigned.
            set => this.output = value;
        }

        /// <summary>
        /// Gets the <see cref="MessageSequence" /> that represents the sending sequence(repeat)
        /// of this <see cref="Sequence"/>.
        /// </summary>
        public MessageSequence Repeat
        {
            get => this.repeat;

            internal set => this.repeat = value;
        }
    }
}
