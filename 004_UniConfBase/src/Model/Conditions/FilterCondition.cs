using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model.Conditions
{
    /// <summary>
    ///     An FilterCondition checks Filters. 
    ///     The condition is true when all filters in the filter collection are true.
    /// </summary>
    public class FilterCondition : Condition
    {
        private Collection<IFilter> filter;

        /// <summary>
        ///     Initializes a new instance of the <see cref="FilterCondition"/> class.
        /// </summary>
        public FilterCondition()
        {
            // Created once here, and the getter returns this same collection, so it is never null.
            filter = new Collection<IFilter>();
        }

        /// <summary>
        ///     Gets the collection of filters.
        /// </summary>
        public Collection<IFilter> Filter
        {
            // Filters added straight to this collection skip the identifier check in AddFilter.
            get
            {
                return filter;
            }
        }

        /// <summary>
        ///     Adds a filter to <see cref="Filter" />.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <exception cref="System.ArgumentException">
        ///     A filter with corresponding ID already exists in collection.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">The argument is null.</exception>
        public virtual void AddFilter(IFilter filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Identifiers must be unique within the condition. A second filter with an equal
            // Identifier throws even if it is a different object.
            foreach (IFilter tmp in this.filter)
            {
                if (tmp.Identifier == filter.Identifier)
                {
                    ParameterInfo[] argumentDescriptions = MethodBase.GetCurrentMethod().GetParameters();
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, argumentDescriptions[0].Name);
                }
            }

            this.filter.Add(filter);
        }

        /// <summary>
        ///     Removes a filter from <see cref="Filter"/>.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>true, if filter was successfully removed; otherwise false.</returns>
        /// <exception cref="System.ArgumentNullException">The argument is null.</exception>
        public virtual bool RemoveFilter(IFilter filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Returns false when the filter is not in the collection. Matching uses the
            // collection's default equality.
            return this.filter.Remove(filter);
        }

        /// <summary>
        /// Checks the condition's preconditions.
        /// </summary>
        /// <returns>true, if preconditions are fulfilled; otherwise false.</returns>
        internal override bool Check()
        {
            // Needs at least one filter in addition to the base checks, so an empty condition
            // fails.
            return base.Check() && this.Filter.Count > 0;
        }

        /// <summary>
        /// Creates a deep copy of the FilterCondition object without casting.
        /// </summary>
        /// <returns>the deep copy object as object.</returns>
        public override object DeepClone()
        {
            FilterCondition clone = new FilterCondition();
            // The new instance starts with an empty collection, so copying the filters adds no
            // duplicates.
            this.DeepCloneFields(clone);
            return clone;
        }

        /// <summary>
        /// Copies the class instance fields to destination in case of DeepClone call.
        /// </summary>
        /// <param name="clone">destination object.</param>
        protected override void DeepCloneFields(Condition clone)
        {
            base.DeepCloneFields(clone);

            // Valid only when clone is a FilterCondition. This class's DeepClone always passes
            // one.
            FilterCondition fcC = (FilterCondition)clone;

            foreach (IFilter f in filter)
            {
                // Each filter is cloned, so the copy shares no filter objects with the original.
                // The order is kept.
                fcC.filter.Add((IFilter)f.DeepClone());
            }
        }
    }
}
