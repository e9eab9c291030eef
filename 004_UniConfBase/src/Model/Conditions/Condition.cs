using System;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Conditions
{
	/// <summary>
	/// Conditions are logic expressions that control the start of
	/// the data acquisition or the writing of single events, if
	/// edge triggered mode is used.
	/// </summary>
	public abstract class Condition : IDeepClone
	{
		private bool edge;
		private uint followUpTime;
		private uint id;
		private bool initialValue;
		private bool logicInverted;
		private uint activationCount;
		private string name;

		#region IDeepClone Members
		/// <summary>
		/// Produces a deep copy of an instance of this type.
		/// </summary>
		/// <returns>A deep copy of the instance of this type.</returns>
		public abstract object DeepClone();
		#endregion

		/// <summary>
		/// Constructs a condition object. For internal use only.
		/// </summary>
		protected Condition()
		{
			// Name is never null: it starts empty and the setter rejects null.
			name = string.Empty;
		}

		/// <summary>
		/// Retrieves or sets the automatic deactivation of a edge
		/// triggered after a second valid event has been written. This
		/// is useful for pulling the condition to one event, e.g.,
		/// to restart data acquisition after an error has occurred.
		/// </summary>
		public bool AutoClear
		{
			get;
			set;
		}

		/// <summary>
		/// Retrieves or sets the status of the conditions usage. True if the condition
		/// is set to Edge mode.
		/// </summary>
		public bool Edge
		{
			get { return edge; }
			set { edge = value; }
		}

		/// <summary>
		/// Retrieves or sets the follow up time measured in ms. The condition
		/// becomes invalid after this time has passed.
		/// </summary>
		public uint FollowUpTime
		{
			get { return followUpTime; }
			set { followUpTime = value; }
		}

		/// <summary>
		/// Retrieves or sets the id in the condition's list. This value also
		/// determines the String value result in the UniCAN data, if
		/// the trigger condition has been set.
		/// 
		/// The configuration dialog will present a '<'id'>>' field, so an id
		/// is also required in the CCP model.
		/// </summary>
		public uint Id
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Retrieves or sets the condition's initial value. This value is
		/// used before the condition has been checked for the first time.
		/// This may also be desired the other around.
		/// </summary>
		public bool InitialValue
		{
			get { return initialValue; }
			set { initialValue = value; }
		}

		/// <summary>
		/// Retrieves or sets the logic evaluation result. Setting this to
		/// true results in inverting the genuine evaluation result.
		/// </summary>
		public bool LogicInverted
		{
			get { return logicInverted; }
			set { logicInverted = value; }
		}

		/// <summary>
		/// Retrieves or sets the number of valid conditional events required
		/// to actually set the condition to true.
		/// </summary>
		public uint ActivationCount
		{
			get { return activationCount; }
			set
			{
				// Capped at 127, e.g. setting 200 stores 127; values from 0 to 127 pass unchanged.
				if (value > 127) value = 127;
				activationCount = value;
			}
		}

		/// <summary>
		/// Retrieves or sets the name of the condition object. Although the data logger
		/// is insensitive to this attribute, set it to describe the purpose of the condition.
		/// Return an empty string if name has not been set.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				if (value != null)
				{
					name = value;
				}
				else
				{
					// Null is rejected so the getter can keep returning a non-null string.
					throw new ArgumentNullException(MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}
			}
		}

		/// <summary>
		/// Constructor chaining for DeepCloneFields.
		/// Called by the instance to be replicated.
		/// </summary>
		/// <param name="clone">The clone to append to.</param>
		protected virtual void DeepCloneFields(Condition clone)
		{
			// Overrides chain here first and then copy their own fields.
			clone.edge = Edge;
			clone.followUpTime = followUpTime;
			// The clone gets id 0 instead of the original's id, so the two never share an id;
			// assign a new one where ids matter.
			clone.id = 0;
			clone.initialValue = initialValue;
			clone.logicInverted = logicInverted;
			// Copied as the raw field, since it already lies within 0..127.
			clone.activationCount = activationCount;
			clone.name = name;
			clone.AutoClear = AutoClear;
		}

		internal virtual bool Check()
		{
			// The base rule accepts every condition; subclasses add requirements such as a signal
			// or channels.
			return true;
		}
	}
}
