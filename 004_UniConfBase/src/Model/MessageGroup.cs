using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		A group of data messages which can be filtered
	///	</summary>
	public class MessageGroup : AbstractGroup
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="MessageGroup"/> class with default values
		///	</summary>
		public MessageGroup()
		{
			filter = new Collection<IFilter>();
		}

		/// <summary>
		///		List of Filter belonging to this group
		/// </summary>
		public Collection<IFilter> Filter
		{
			get
			{
				// Live collection; adding through it skips the Identifier check in AddFilter.
				return filter;
			}
		}

		/// <summary>
		///		Adds a filter to the list of filters.
		/// </summary>
		/// <param name="filter">
		///		The filter to add to the list
		/// <param>
		/// <exception cref="ArgumentNullException">
		///		The filter must not be a null reference
		/// <exception>
		/// <exception cref="ArgumentException">
		///		The filter has already been added to this list
		/// <exception>
		public void AddFilter(IFilter filter)
		{
			if (filter == null)
			{
				throw new ArgumentNullException(MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			foreach (IFilter element in this.filter)
			{
				// Duplicates are matched by Identifier, so a different filter instance with the
				// same Identifier is rejected; the scan is linear.
				if (element.Identifier == filter.Identifier)
				{
					System.Reflection.ParameterInfo[] parameterInfo = System.Reflection.MethodInfo.GetCurrentMethod().GetParameters();
					throw new ArgumentException(Resources.ArgumentExceptionAdd, parameterInfo[0].Name);
				}
			}

			this.filter.Add(filter);
		}

		/// <summary>
		///		Removes a filter.
		/// </summary>
		/// <param name="filter">
		///		The filter to remove from the list
		/// </param>
		/// <returns>
        ///     A value indicating whether the filter was removed
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///		The filter must not be a null reference
		/// <exception>
		public bool RemoveFilter(IFilter filter)
		{
			if (filter == null)
			{
				throw new ArgumentNullException(MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			// Removal compares with Equals, not Identifier, so an instance that only shares an
			// Identifier may not be removed.
			return this.filter.Remove(filter);
		}

		/// <summary>
		///		List of Filter
		/// </summary>
		private Collection<IFilter> filter;
	}
}
