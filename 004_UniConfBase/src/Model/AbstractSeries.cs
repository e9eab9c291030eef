using System;
using System.Collections.ObjectModel;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Base class for <see cref="ISeries"/> implementations
	/// </summary>
	/// <remarks>
	///		<para>
	///			This class provides some default implementations for the methods required by <see cref="ISeries"/> which would otherwise
	///				have to be implemented in every derived class.
	///		</para>
	/// </remarks>
	public abstract class AbstractSeries : ISeries
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="AbstractSeries"/> class with default values
		/// </summary>
		protected AbstractSeries()
		{
			// Signals, AddSignal and RemoveSignal share this one list; it is never replaced, so
			// views returned by Signals stay current.
			signals = new Collection<ISignal>();
		}

		/// <summary>
		///		Gets/sets the comment (option: read-only)
		/// </summary>
		public virtual string Comment
		{
			get { return comment; }
			// Null is stored as an empty string, so after any assignment the getter never returns
			// null.
			set { comment = value ?? string.Empty; }
		}

		/// <summary>
		///		Gets/sets the (runtime) identifier (option: read-only)
		/// </summary>
		public virtual uint Id
		{
			get;
			set;
		}

		/// <summary>
		///		Gets/sets the name
		/// </summary>
		public virtual string Name
		{
			get { return name; }
			set { name = value ?? string.Empty; }
		}

		/// <summary>
		///		Gets the collection of all signals
		/// </summary>
		/// <returns>
		///		A read-only collection containing all signals
		/// </returns>
		public virtual ReadOnlyCollection<ISignal> Signals
		{
			// The wrapper is a live read-only view over the internal list, not a snapshot; a new
			// wrapper is created on every call.
			get { return new ReadOnlyCollection<ISignal>(signals); }
		}

		/// <summary>
		///		Adds a signal to the list of signals
		/// <summary>
		/// <param name="signal">
		///		The signal to add to the list
		/// <param>
		/// <exception cref="ArgumentNullException">
		///		The signal must not be a null reference
		/// <exception>
		/// <exception cref="ArgumentException">
		///		The signal has already been added to this list
		/// <exception>
		public virtual void AddSignal(ISignal signal)
		{
			if (signal == null)
			{
				throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			// Interface-typed == compares references, so only the very same instance counts as a
			// duplicate; the scan is linear in the number of signals.
			foreach (ISignal element in signals)
			{
				if (element == signal)
				{
					System.Reflection.ParameterInfo[] parameterInfo = System.Reflection.MethodInfo.GetCurrentMethod().GetParameters();
					throw new ArgumentException(Resources.ArgumentExceptionAdd, parameterInfo[0].Name);
				}
			}

			// Only this side of the link is recorded; the signal's own series list is not updated
			// here.
			signals.Add(signal);
		}

		/// <summary>
		///		Removes a signal
		/// </summary>
		/// <param name="signal">
		///		The signal to remove from the list
		/// <param>
		/// <exception cref="ArgumentNullException">
		///		The signal must not be a null reference
		/// <exception>
		public virtual bool RemoveSignal(ISignal signal)
		{
			if (signal == null)
			{
				throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			// Returns false when the signal is not in the list; removal compares with Equals
			// rather than by reference.
			return signals.Remove(signal);
		}

		/// <summary>
		/// List of signals belonging to this series
		/// </summary>
		private readonly Collection<ISignal> signals;

		private string comment;

		private string name;
	}
}
