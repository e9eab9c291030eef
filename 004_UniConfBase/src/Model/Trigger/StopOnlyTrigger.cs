/*
 * Trigger that can only end. Its initial state is always true, and its on expression is a constant
 * false. Only the assignable off expression and follow-up time change its behaviour.
 */
namespace DE.Velmerix.UniConf.Base.Model.Trigger
{
    using System;

    using Basics;

    /// <summary>
    /// A trigger that triggers when the device should stop.
    /// </summary>
    public class StopOnlyTrigger : AbstractTrigger
    {
        private IBoolExpression offList;

        private uint followUpTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="StopOnlyTrigger"/> class.
        /// </summary>
        public StopOnlyTrigger()
        {
        }

        /// <inheritdoc />
        public override uint FollowUpTime
        {
            get { return this.followUpTime; }
            set { this.followUpTime = value; }
        }

        /// <inheritdoc />
        public override bool InitialState
        {
            // Always reads true, and the setter ignores writes, so the trigger begins in the on
            // state without any on condition.
            get { return true; }

            set { }
        }

        /// <inheritdoc />
        public override IBoolExpression OffList
        {
            get
            {
                return this.offList;
            }

            set
            {
                // Null is refused; until the first assignment, OffList reads null.
                if (value != null)
                {
                    this.offList = value;
                }
                else
                {
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <inheritdoc />
        public override IBoolExpression OnList
        {
            // A new constant-false expression is returned on each read, and assignments are
            // dropped, so nothing can switch this trigger on again.
            get { return new ConstExpression {Value = false}; }

            set { }
        }
    }
}
