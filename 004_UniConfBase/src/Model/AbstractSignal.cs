using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model.Functions;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Base class for <see cref="ISignal"/> implementations
	/// </summary>
	/// <remarks>
	///		<para>
	///			This class provides some default implementations for the methods required by <see cref="ISignal"/> which would otherwise
	///				have to be implemented in every derived class.
	///		</para>
	/// </remarks>
	public abstract class AbstractSignal : ISignal
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="AbstractSignal"/> class with default values.
		/// </summary>
		protected AbstractSignal()
		{
			// The series list is created once and never replaced, which keeps views returned by
			// Series current.
			series = new Collection<ISeries>();
            SourceDescriptor = string.Empty;
            // UsedBy is a set, so a user added twice, for example by a channel constructor,
            // appears only once.
            UsedBy = new HashSet<object>();
            // Each signal gets its own text table; the property has no setter, so this instance
            // lasts for the signal's lifetime.
            TextTable = new TextTable();
		}

		/// <summary>
		///		Gets/sets the signal type
		/// </summary>
		public abstract SignalType SignalType
		{
			get;
			set;
		}

		/// <summary>
		///		Gets/sets the comment (option: read-only)
		/// </summary>
		public virtual string Comment
		{
			// The field starts null, so this getter returns null until a comment has been
			// assigned.
			get { return comment; }

			set
			{
				// Unlike AbstractSeries, null is rejected here instead of being turned into an
				// empty string. The exception's parameter name is the accessor name, for example
				// "set_Comment".
				if (value == null)
				{
					throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}

				comment = value;
			}
		}

		/// <summary>
		///		Gets/sets the signal function
		/// </summary>
		/// <remarks>
		///		If no signal function is set (default value), the signal value can be used for read
		///			and write access (factor 1, offset 0).
		/// </remarks>
		public virtual IFunction Function
		{
			get { return function; }
			// Null is accepted here; derived classes such as CanSignal may reject it.
			set { function = value; }
		}

		/// <summary>
		///		Gets/sets the unique identifier of this instance
		/// </summary>
		public uint Identifier
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		///		Gets/sets the measurement device
		/// </summary>
		/// <remarks>
		/// <para>
		///		Normally, the signal value is read with the according access function from the device (and can be written to the device in the same
		///			way).
		///	</para>
		/// <para>
		///		Note that even if a function is assigned to the signal, access to the raw value is possible.
		///	</para>
		/// </remarks>
		public virtual IMeasureDevice MeasureDevice
		{
			// Null until a device is assigned; once set it can be replaced but not cleared,
			// because the setter rejects null.
			get { return measureDevice; }

			set
			{
				if (value != null)
				{
					measureDevice = value;
				}
				else
				{
					throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}
			}
		}

		/// <summary>
		///		Gets/sets the name
		/// </summary>
		public virtual string Name
		{
			get { return name; }

			set
			{
				if (value != null)
				{
					// name starts as an empty string and null is rejected, so Name never returns
					// null.
					name = value;
				}
				else
				{
					throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}
			}
		}

		/// <summary>
		///		List of series that use this signal
		/// </summary>
		public virtual ReadOnlyCollection<ISeries> Series
		{
			// Live read-only view over the internal list; a new wrapper is created on each call.
			get { return new ReadOnlyCollection<ISeries>(series); }
		}

        /// <summary>
        /// Gets the descriptor that specifies how to access measurement information within the container
        /// </summary>
        public virtual string SourceDescriptor { get; set; }

        /// <summary>
        /// Elements (e.g. another <see cref="IFunction"/>) that use this <see cref="ISignal"/>
        /// </summary>
        public HashSet<object> UsedBy { get; }

        /// <summary>
        /// Gets/sets the value type
        /// </summary>
        public virtual VelmerixValueType ValueType { get; internal set; }

        /// <summary>
        /// Text table
        /// </summary>
        /// <remarks>
        ///		The method <see cref="IFunction.ValueToText(double)"/> uses this table to map a value to text.
        /// </remarks>
        public TextTable TextTable { get; }

        /// <summary>
        /// Adds a series which uses this signal
        /// </summary>
        /// <remarks>
        ///		This method can be used by a <see cref="ISeries"/> implementation to
        ///			add itself to the list of container series.
        /// </remarks>
        /// <param name="series">
        ///		The series to add to the list.
        /// <param>
        /// <exception cref="ArgumentNullException">
        ///		The series must not be a null reference.
        /// <exception>
        /// <exception cref="ArgumentException">
        ///		<paramref name="series"/> has already been added to this signal.
        /// <exception>
        public void AddSeries(ISeries series)
		{
			if (series == null)
			{
				throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			// Contains compares with Equals, so an instance equal to one already present is
			// rejected as a duplicate.
			if (this.series.Contains(series))
			{
				System.Reflection.ParameterInfo[] parameterInfo = System.Reflection.MethodInfo.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameterInfo[0].Name);
			}

			// Only this signal's side is recorded; the series' own signal list is not changed
			// here.
			this.series.Add(series);
		}

		/// <summary>
		///		Removes a series from the list of series that use this signal
		/// </summary>
		/// <remarks>
		///		This method can be used by a <see cref="ISeries"/> implementation to
		///			remove itself from the list of container series.
		/// </remarks>
		/// <param name="series">
		///		The series to remove from the list. Must not be a null reference.
		/// <param>
		/// <returns>
		///		true if the series was successfully removed
		/// <returns>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="series"/> must not be a null reference.
		/// <exception>
		public bool RemoveSeries(ISeries series)
		{
			if (series == null)
			{
				throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			// Returns false when the series was not in the list.
			return this.series.Remove(series);
		}

		/// <summary>
		///		List of series that use this signal
		/// </summary>
		private readonly Collection<ISeries> series;
		/// <summary>
		///		Name
		/// </summary>
		private string name = string.Empty;
		/// <summary>
		///		Comment
		/// </summary>
		private string comment;

		/// <summary>
		///		Measurement device
		/// </summary>
		private IMeasureDevice measureDevice;

		/// <summary>
		///		Unique identifier
		/// </summary>
		private uint id;

        /// <summary>
        /// Signal function
        /// </summary>
        private IFunction function;
    }
}
