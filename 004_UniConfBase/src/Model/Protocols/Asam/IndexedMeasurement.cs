using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	/// <summary>
	/// Das IndexeMeasurement erweitert eine Measurement-Variable um den bestehenden Variablen-
	/// namen und von Kindvariablen. Küntig wird der Name z.B. des Array1[0] zum Array1 erwei-
	/// tert, und bei vorhandener Kindvariablen um den im File enthaltenen nammen ergänzt.
	/// </summary>
	public class IndexedMeasurement : Measurement
	{
		private const string NameFormat = "{0}[{1}]";
		/// <summary>
		/// Stored without a range check by the single-argument constructor. Name then reads e.g.
		/// "Array1[-1]".
		/// </summary>
		private const int NoIndexSet = -1;

		/// <summary>
		/// Enthält den aktuellen Wert des Arrayelements, auf dem Zugegriffen wird. 
		/// </summary>
		private int index;

		/// <summary>
		/// Enthält den Verweis auf die uns bekannte Variable, von der die Elemente 
		/// zugegriffen werden sollen
		/// </summary>
		private Measurement signal;


		/// <summary>
		/// Erstellt einen neue Arrayvariable, die mit dem übergebenen Index und der Notation 
		/// "Variablenname + [] + x" erweitert wird. Hat die übergeben Variable Kind-Variablen, 
		/// wird ein neue erstellt. z.B. "Array1[0].phi"
		/// </summary>
		/// <param name="signal">Die referenzierte Variable</param>
		/// <param name="index">Der Startindex des Arrays</param>
		public IndexedMeasurement(Measurement signal, int index)
		{
			SetSignal(signal, index);
		}

		/// <summary>
		/// Erstellt einen neue Arrayvariable, die mit dem übergebenen Index und der Notation 
		/// "Variablenname + [] + x" erweitert wird. Hat die übergeben Variable Kind-Variablen, 
		/// wird ein neue erstellt. z.B. "Array1[0].phi"
		/// </summary>
		/// <param name="signal">Die referenzierte Variable</param>
		public IndexedMeasurement(Measurement signal) : this(signal, NoIndexSet)
		{ }


		#region properties

		public int Index
		{
			get
			{
				// Both accessors need a Signal, because the valid range and Name depend on it.
				if (Signal == null)
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.CurrentUICulture, Resources.ArrayIndexInvalid, Name)
					);
				}

				return index;
			}
			set
			{
				if (Signal == null)
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.CurrentUICulture, Resources.ArrayIndexInvalid, Name)
					);
				}

				var signal = Signal;
				// The valid range is 0 to Signal.ArraySize - 1. Example: ArraySize 4 accepts 0..3.
				if (value < 0 || value >= signal.ArraySize)
				{
					ParameterInfo[] parameters = MethodInfo.GetCurrentMethod().GetParameters();
					string message = string.Format(
						CultureInfo.CurrentUICulture, Resources.ArrayIndexArgument, Name, signal.ArraySize
					);
					throw new ArgumentOutOfRangeException(parameters[0].Name, message);
				}

				index = value;
				Name = string.Format(CultureInfo.InvariantCulture, NameFormat, Signal.Name, index);
			}
		}

		public Measurement Signal
		{
			get => signal;
			internal set
			{
				// Keeps Signal.UsedBy in step: this element leaves the old signal's list and joins
				// the new one. The equality check stops a second Add when the same signal is set
				// again.
				if (signal != value)
				{
					signal?.UsedBy.Remove(this);
					signal = value;
					signal?.UsedBy.Add(this);
				}
			}
		}

		#endregion

		#region src:///UniConfBase/Model/Measurement.cs
		/// <summary>
		/// Element address = base address + Index * element byte size. Example: 0x1000 + 3 * 4 =
		/// 0x100C.
		/// </summary>
		public override uint Address => Signal.Address + (uint)Index * Size;

		public override uint AddressExtension { get => Signal.AddressExtension;
			set { }
		}

		/// <summary>
		/// An element is a single value, so ArraySize is always 1. Writes are ignored here and on
		/// the other overrides with empty setters; reads go to Signal.
		/// </summary>
		public override uint ArraySize { get => 1;
			internal set { }
		}

		public override byte ElementSize => Signal.ElementSize;

		public override Module Module { get => Signal.Module;
			set { }
		}

		public override ByteOrder ByteOrder => Signal.ByteOrder;

		public override uint DataOffset => Signal.DataOffset;

		public override IMeasureDevice MeasureDevice { get => Signal.MeasureDevice;
			// Unlike the other setters, this writes through to Signal, so every element of the
			// same signal sees the change.
			set => Signal.MeasureDevice = value;
		}

		public override ReadOnlyCollection<ISeries> Series => Signal.Series;

		public override SignalType SignalType { get => Signal.SignalType;
			set { }
		}

		public override VelmerixValueType ValueType => Signal.ValueType;
		
		#endregion

		#region src:///UniConfBase/Model/CarrierSignal.cs
		// performance optimization by bypass
		public override string Comment { get => Signal.Comment;
			set { }
		}

		public override string Format { get => Signal.Format;
			set { }
		}

		public override IFunction Function { get => Signal.Function;
			set { }
		}

		public override string Name {
			// Built on every read from Signal.Name and the index, e.g. "Array1[2]", so renaming
			// Signal renames all its elements.
			get => string.Format(CultureInfo.InvariantCulture, NameFormat, Signal.Name, index);
			set { }
		}

		public override string Unit { get => Signal.Unit;
			set { }
		}

		public override string SourceDescriptor { get => Signal.SourceDescriptor;
			set { }
		}
		
		#endregion

		#region methods
		
		/// <summary>
		/// Writes the index field directly, so no range check runs and no Signal is needed first.
		/// </summary>
		protected void SetSignal(Measurement signal, int index)
		{
			this.index = index;
			Signal = signal;
		}

		#endregion
	}
}
