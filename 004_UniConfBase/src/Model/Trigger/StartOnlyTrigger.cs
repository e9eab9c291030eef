namespace DE.Velmerix.UniConf.Base.Model.Trigger
{
    using System;

    using Basics;

    /// <summary>
    /// A trigger that triggers only when the device should start.
    /// </summary>
    public class StartOnlyTrigger : AbstractTrigger
    {
        private IBoolExpression onList;

        /// <summary>
        /// Initializes a new instance of the <see cref="StartOnlyTrigger"/> class.
        /// </summary>
        public StartOnlyTrigger()
        {
        }

        /// <inheritdoc />
        public override uint FollowUpTime
        {
            get { return 0; }

            set { }
        }

        /// <inheritdoc />
        public override bool InitialState
        {
            // Always starts off. Assignments are dropped.
            get { return false; }

            set { }
        }

        /// <inheritdoc />
        public override IBoolExpression OffList
        {
            // Constant false, so no condition ever turns this trigger off once it is on.
            get { return new ConstExpression {Value = false}; }
            set { }
        }

        /// <inheritdoc />
        public override IBoolExpression OnList
        {
            get
            {
                return this.onList;
            }

            set
            {
                if (value != null)
                {
                    this.onList = value;
                }
                else
                {
                    // Null is refused, so the start condition can be replaced once set but never
                    // cleared.
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }
    }
}
