/*
 * Trigger with an on expression and an off expression that are assigned and stored separately.
 * Follow-up time and initial state are also kept in its own fields instead of the base
 * auto-properties. Both expressions are null until first assigned, and assigning null later is
 * rejected. This means that once set, an expression can only be replaced, never cleared.
 */
namespace DE.Velmerix.UniConf.Base.Model.Trigger
{
    using System;
    using Basics;

    /// <summary>
    /// A trigger that trigger an action in a defined row.
    /// </summary>
    public class FlipFlopTrigger : AbstractTrigger
    {
        private uint followUpTime;
        /// <summary>
        /// Backs InitialState, so InitialState reads false until it is set.
        /// </summary>
        private bool initState;
        private IBoolExpression offList;
        private IBoolExpression onList;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlipFlopTrigger"/> class.
        /// </summary>
        public FlipFlopTrigger()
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
            get { return this.initState; }

            set { this.initState = value; }
        }

        /// <inheritdoc />
        public override IBoolExpression OffList
        {
            get { return this.offList; }

            set
            {
                // Null is refused, so an assigned off expression cannot be cleared back to null.
                if (value != null)
                {
                    this.offList = value;
                }
                else
                {
                    // On null the earlier off expression is kept and this exception is raised.
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <inheritdoc />
        public override IBoolExpression OnList
        {
            get { return this.onList; }

            set
            {
                if (value != null)
                {
                    this.onList = value;
                }
                else
                {
                    // This follows the same rule as OffList: on null the earlier on expression is
                    // kept and this exception is raised.
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }
    }
}
