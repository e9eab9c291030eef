/*
 * Carries one parser notification: its kind, a number whose meaning depends on the kind, and an
 * optional message.
 */
namespace DE.Velmerix.Parser.A2L
{
    using System;

    public class ParseEventArgs: EventArgs
    {
        #region Fields

        private string msg;
        private ParseEventType type;
        private uint value;

        #endregion Fields

        #region Constructors

        public ParseEventArgs(ParseEventType type, uint value)
        {
            this.value = value;
            this.type = type;
        }

        /// <summary>
        /// AddError uses this form, passing the error's line as the value and its text as the
        /// message. Progress events use the two-argument form, which leaves Message null and
        /// carries a percentage as the value.
        /// </summary>
        public ParseEventArgs(ParseEventType type, uint value, string message)
            : this(type, value)
        {
            this.msg = message;
        }

        #endregion Constructors

        #region Properties

        public string Message
        {
            get
            {
                return this.msg;
            }
        }

        public ParseEventType EventType
        {
            get { return type; }
        }

        public uint Value
        {
            get
            {
                return this.value;
            }
        }

        #endregion Properties
    }
}
