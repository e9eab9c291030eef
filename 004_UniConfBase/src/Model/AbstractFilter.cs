using DE.Velmerix.UniConf.Base.Storage;
using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Common base class for filters.
    /// </summary>
    public abstract class AbstractFilter : IFilter, IDeepClone
    {
        private uint id;
        private LoggerInterface iface;
        private string name;

        /// <summary>
        /// Deep clone current implementation to DeepClone.
        /// </summary>
        /// <returns>
        /// A deep clone of given object.
        /// </returns>
        public abstract object DeepClone();

        /// <summary>
        /// Creates new filters.
        /// </summary>
        protected AbstractFilter()
        {
            // Starts empty so Name never returns null; the setter keeps this by rejecting null.
            this.name = string.Empty;
        }

        /// <summary>
        /// Gets or sets the generic identifier filled by the importer plugin.
        /// </summary>
        /// <value>
        /// The generic identifier.
        /// </value>
        public virtual uint Identifier
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Gets or sets the interfaces that are receiving frames.
        /// </summary>
        /// <value>
        /// The interfaces.
        /// </value>
        public virtual LoggerInterface Interface
        {
            get { return this.iface; }
            set { this.iface = value; }
        }

        /// <summary>
        /// Gets or sets the name of the filter.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        /// <exception cref="ArgumentNullException">Name cannot be null.</exception>
        public virtual string Name
        {
            get { return this.name; }
            set
            {
                if (value != null)
                {
                    this.name = value;
                }
                else
                {
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Deep clone all fields of subclasses.
        /// </summary>
        /// <param name="clone">Object that nees to be cloned.</param>
        protected virtual void DeepCloneFields(object clone)
        {
            // The cast throws if clone is not an AbstractFilter.
            AbstractFilter filter = (AbstractFilter) clone;
            // The clone starts with identifier 0 instead of the source's, so the importer-filled
            // identifier stays with the original only.
            filter.id = 0;
            // Interface and name are taken over as the field values of the source.
            filter.iface = this.iface;
            filter.name = this.name;
        }
    }
}
