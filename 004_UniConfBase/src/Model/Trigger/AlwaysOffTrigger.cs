namespace DE.Velmerix.UniConf.Base.Model.Trigger
{
    using Basics;

    /// <summary>
    /// A trigger that always off.
    /// </summary>
    public class AlwaysOffTrigger : AbstractTrigger
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlwaysOffTrigger"/> class.
        /// </summary>
        public AlwaysOffTrigger()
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
            // Always false. The inherited setter still stores whatever it is given, but this
            // getter never reads it.
            get { return false; } 
        }

        /// <inheritdoc />
        public override IBoolExpression OffList
        {
            // A new constant expression is built on every read, so two reads return different
            // instances.
            get { return new ConstExpression {Value = true}; }

            set { }
        }

        /// <inheritdoc />
        public override IBoolExpression OnList
        {
            get { return new ConstExpression {Value = false}; }

            set { }
        }
    }
}
