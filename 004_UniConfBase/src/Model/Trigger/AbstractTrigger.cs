/*
 * Base class for triggers. It keeps an id and a name that starts empty and rejects null. The on
 * and off expressions, follow-up time and initial states are virtual auto-properties, which
 * subclasses override to store, fix or compute. SuppressLogEvent and ChangeCount are not virtual,
 * so every trigger keeps them as plain stored values.
 */
namespace DE.Velmerix.UniConf.Base.Model.Trigger
{
    using System;

    /// <summary>
    /// The base class for all triggers.
    /// </summary>
    public abstract class AbstractTrigger : ITrigger
    {
        private uint id;
        
        private string name;

        protected AbstractTrigger()
        {
            // Starts empty rather than null, which matches the setter's rule that the name is
            // never null.
            this.name = string.Empty;
        }

        /// <inheritdoc />
        public virtual uint Id
        {
            get { return this.id; }

            set { this.id = value; }
        }

        /// <inheritdoc />
        public virtual string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (value != null)
                {
                    this.name = value;
                }
                else
                {
                    // A null name raises this exception with the setter's method name as the
                    // parameter name, and the previous name stays stored.
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <inheritdoc />
        public virtual uint FollowUpTime { get; set; }

        /// <inheritdoc />
        public virtual bool InitialOffState { get; set; }

        /// <inheritdoc />
        public virtual bool InitialState { get; set; }

        /// <inheritdoc />
        public virtual Basics.IBoolExpression OffList { get; set; }

        /// <inheritdoc />
        public virtual Basics.IBoolExpression OnList { get; set; }

        /// <inheritdoc />
        public bool SuppressLogEvent { get; set; }

        /// <inheritdoc />
        public int ChangeCount { get; set; }
    }
}
