using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Storage;

namespace DE.Velmerix.UniConf.Base.Model
{
	/// <summary>
	///		Definition of a logger interface
	/// </summary>
	public class LoggerInterface
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="LoggerInterface"/> class with default values
		/// </summary>
		public LoggerInterface()
		{
			// Name starts empty and its setter rejects null, so it never returns null.
			name = string.Empty;
			// Created once and handed out directly by SignalSource.
			signalSources = new Collection<ISignalSource>();
		}

		/// <summary>
		///		List of signal sources
		/// </summary>
		public Collection<ISignalSource> SignalSource
		{
			get
			{
				// Returns the live collection; adding through it skips the duplicate check of
				// AddSignalSource.
				return signalSources;
			}
		}

		/// <summary>
		///		The hardware interface
		/// </summary>
		public IInterface HWInterface
		{
			get
			{
				// Null until an interface is assigned; the setter rejects null, so it cannot be
				// cleared afterwards.
				return hardwareInterface;
			}

			set
			{
				if (value != null)
				{
					hardwareInterface = value;
				}
				else
				{
					throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}
			}
		}

		/// <summary>
		///		Unique identifier
		/// </summary>
		public uint Id
		{
			get
			{
				return id;
			}

			set
			{
				// No uniqueness check is made here; any value, including 0, is stored as given.
				id = value;
			}
		}

		/// <summary>
		///		Physical interface number
		/// </summary>
		public uint InterfaceNumber
		{
			get
			{
				return ifaceNumber;
			}

			set
			{
				ifaceNumber = value;
			}
		}

		/// <summary>
		///		Virtual interface number
		/// </summary>
		public uint VirtInterfaceNumber { get; set; }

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
				if (value != null)
				{
					name = value;
				}
				else
				{
					throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().Name, Resources.ArgumentNullException);
				}
			}
		}

		/// <summary>
		///		Adds a signal source to the list of signal sources
		///	<summary>
		/// <param name="source">
		///		The source to add to the list
		/// <param>
		/// <exception cref="ArgumentNullException">
		///		The source must not be a null reference
		///	<exception>
		/// <exception cref="ArgumentException">
		///		The source has already been added to this list
		/// <exception>
		public void AddSignalSource(ISignalSource source)
		{
			if (source == null)
			{
				throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			// Interface-typed == compares references, so only the same instance counts as a
			// duplicate; the scan is linear.
			foreach (ISignalSource element in signalSources)
			{
				if (element == source)
				{
					System.Reflection.ParameterInfo[] parameterInfo = System.Reflection.MethodInfo.GetCurrentMethod().GetParameters();
					throw new ArgumentException(Resources.ArgumentExceptionAdd, parameterInfo[0].Name);
				}
			}

			signalSources.Add(source);
		}

		/// <summary>
		///		Removes a signal source
		/// </summary>
		/// <param name="source">
		///		The source to remove from the list
		/// <param>
		/// <returns>
		///		True if the source was removed, otherwise False
		/// <returns>
		/// <exception cref="ArgumentNullException">
		///		The source must not be a null reference
		/// <exception>
		public bool RemoveSignalSource(ISignalSource source)
		{
			if (source == null)
			{
				throw new ArgumentNullException(System.Reflection.MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
			}

			// Returns false when the source is not listed; removal compares with Equals.
			return signalSources.Remove(source);
		}

		/// <summary>
		///		List of signal sources
		/// </summary>
		private readonly Collection<ISignalSource> signalSources;

		/// <summary>
		///		Name
		/// </summary>
		private string name;

		/// <summary>
		///		Interface class
		/// </summary>
		private IInterface hardwareInterface;

		/// <summary>
		///		Identifier
		/// </summary>
		private uint id;

		/// <summary>
		///		Physical interface number
		/// </summary>
		private uint ifaceNumber;
	}
}
