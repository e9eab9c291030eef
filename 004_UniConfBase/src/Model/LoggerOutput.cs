using System;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Definition of a logger output
	/// </summary>
	public class LoggerOutput
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="LoggerOutput"/> class with given Input and Output
		/// </summary>
		/// <param name="input">
		///		Input of the LoggerOutput
		/// </param>
		/// <param name="output">
		///		Output of the LoggerOutput: must not be a null reference
		/// </param>
		public LoggerOutput(ITrigger input, LoggerInterface output)
		{
			// Only output is required; a null input is accepted and stored.
			if (output == null)
			{
				// Index 1 selects the second parameter, output.
				throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[1].Name, Resources.ArgumentNullException);
			}

			this.input = input;
			this.output = output;
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="LoggerOutput"/> class with default values
		/// </summary>
		internal LoggerOutput()
		{
		}

		/// <summary>
		///		True if logger output is active
		/// </summary>
		public bool Active { get; set; }

		/// <summary>
		///		Comment
		/// </summary>
		public string Comment
		{
			get
			{
				// Null for an instance from the internal constructor until assigned; any
				// assignment stores at least an empty string.
				return comment;
			}

			set
			{
				if (value == null)
				{
					comment = string.Empty;
				}
				else
				{
					comment = value;
				}
			}
		}

		/// <summary>
		///		Name
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				if (value == null)
				{
					name = string.Empty;
				}
				else
				{
					name = value;
				}
			}
		}

		/// <summary>
		///		Reference to LoggerInterface LoggerOutput writes to
		/// </summary>
		public LoggerInterface Output
		{
			get
			{
				// Null only for instances from the internal constructor; both the public
				// constructor and the setter reject null.
				return output;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}

				output = value;
			}
		}

		/// <summary>
		///		Logger input
		///	</summary>
		public ITrigger Input
		{
			get
			{
				return input;
			}
			set
			{
				// No check here: Input may be set to null, unlike Output.
				input = value;
			}
		}

		/// <summary>
		///		Logger input id
		/// </summary>
		internal uint Id { get; set; }

		/// <summary>
		///		Comment
		/// </summary>
		private string comment;

		/// <summary>
		///		Name
		/// </summary>
		private string name;

		/// <summary>
		///		Logger output
		///	</summary>
		private LoggerInterface output;

		/// <summary>
		///		Logger input
		/// </summary>
		private ITrigger input;
	}
}
