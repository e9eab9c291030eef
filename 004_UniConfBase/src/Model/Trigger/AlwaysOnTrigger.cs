namespace DE.Velmerix.UniConf.Base.Model.Trigger
{
    using Basics;

    /// <summary>
    /// A trigger that is always on.
    /// </summary>
    public class AlwaysOnTrigger : AbstractTrigger
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlwaysOnTrigger"/> class.
        /// </summary>
        public AlwaysOnTrigger()
        {
        }

        /// <inheritdoc />
        public override uint FollowUpTime
        {
            // Fixed at 0. The setter discards any input, so stored configuration cannot change it.
            get { return 0; }

            set { }
        }

        /// <inheritdoc />
        public override bool InitialState
        {
            // Always true. The inherited setter still stores whatever it is given, but this getter
            // never reads it.
            get { return true; }
        }

        /// <inheritdoc />
        public override IBoolExpression OffList
        {
            // A new constant expression is built on every read, so two reads return different
            // instances.
            get { return new ConstExpression {Value = false}; }

            set { }
        }

        /// <inheritdoc />
        public override IBoolExpression OnList
        {
            get { return new ConstExpression {Value = true}; }

            set { }
        }
    }
}
