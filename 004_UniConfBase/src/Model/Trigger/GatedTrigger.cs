/*
 * Trigger driven by a single expression. OnList is stored, and OffList is computed as its
 * negation, so the off condition always mirrors the on condition. Follow-up time is kept in its
 * own field, and the initial state comes from the base class.
 */
namespace DE.Velmerix.UniConf.Base.Model.Trigger
{
    using System;

    using Basics;

    /// <summary>
    /// A trigger where triggering condition are made through one trigger condition.
    /// </summary>
    public class GatedTrigger : AbstractTrigger
    {
        private uint followUpTime;
        private IBoolExpression onList;

        /// <summary>
        /// Initializes a new instance of the <see cref="GatedTrigger"/> class.
        /// </summary>
        public GatedTrigger()
        {
        }

        /// <inheritdoc />
        public override uint FollowUpTime
        {
            get
            {
                return this.followUpTime;
            }

            set
            {
                this.followUpTime = value;
            }
        }

        /// <inheritdoc />
        public override IBoolExpression OffList
        {
            // A new Negation wrapping the current on expression is built on every read, so it
            // follows later OnList changes. If OnList was never set, it wraps null.
            get { return new Negation {Expression = this.onList}; }

            // Assignments are ignored because the off condition is always derived from OnList.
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
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }
    }
}
