/*
 * Keeps one recording configuration as a set of owned collections of configuration elements and
 * keeps their identifiers consistent. Most Add methods reject duplicates and assign an Id when an
 * item arrives with 0. Several Remove methods refuse an item that something still uses, as judged
 * by the private IsUsing overloads, unless AllowDeleteAll has switched those checks off. Replace
 * swaps one signal source for another by pairing devices, series, signals and DAQ lists by name,
 * carrying Ids over and re-pointing channels and conditions, and it reports mismatches through
 * ReplaceErrorEvent. CalculateApiLevel, CalculateApiLevel3 and CalculateConfVersion derive feature
 * levels from the current content.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using DE.Velmerix.UniConf.Base.Model.Display;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Model.SendGroups;
using DE.Velmerix.UniConf.Base.Model.Trigger;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;
#nullable enable

namespace DE.Velmerix.UniConf.Base.Model;

public sealed class RecordingConfiguration
{
	/// <summary>
	/// Levels of the first scale, returned by CalculateApiLevel. That method uses literals rather
	/// than these names, so 13 there is ApiLevelOBD2, 11 is ApiLevelChannelMultiSource, and so on.
	/// </summary>
	public const int ApiLevelBasic = 1;

	public const int ApiLevelDaqList = 2;

	public const int ApiLevelTriggerFollowUp = 3;

	public const int ApiLevelJ1939 = 4;

	public const int ApiLevelDaqConsitency = 5;

	public const int ApiLevelChangeCondition = 6;

	public const int ApiLevelTrigger = 7;

	public const int ApiLevelCanSend = 8;

	public const int ApiLevelXcpCan = 9;

	public const int ApiLevelCcpUpload = 10;

	public const int ApiLevelChannelMultiSource = 11;

	public const int ApiLevelRtcUpdate = 12;

	public const int ApiLevelOBD2 = 13;

	public const int ApiLevelJ1939Coex = 14;

	public const int ApiLevelVectorSkb = 15;

	/// <summary>
	/// The highest level CalculateApiLevel derives from a single feature. Its first three checks
	/// return the literal 16 (ApiLevelExceed), after which no other check can apply, because each
	/// one requires a lower level.
	/// </summary>
	public const int ApiLevelMax = 15;

	public const int ApiLevelExceed = 16;

	/// <summary>
	/// Levels of the second scale, returned by CalculateApiLevel3; the only values assigned there
	/// are 1, 2, 3, 4, 6, 7, 8, 10 and 11.
	/// </summary>
	public const int ApiLevel3Basic = 1;

	public const int ApiLevel3WoC = 2;

	public const int ApiLevel3CanFd = 3;

	public const int ApiLevel3VectorSkb = 4;

	public const int ApiLevel3Encrypt = 5;

	public const int ApiLevel3AutosarPdu = 6;

	public const int ApiLevel3NoMessageLost = 7;

	public const int ApiLevel3XcpGwSource = 8;

	public const int ApiLevel3MedapFtps = 9;

	public const int ApiLevel3J1939FD = 10;

	public const int ApiLevel3Mqtt = 11;

	public const int ApiLevel3Azure = 12;

	public const int ApiLevel3Certs = 13;

	public const int ApiLevel3Max = 13;

	public const int ApiLevel3Exceed = 14;

	/// <summary>
	/// Configuration versions returned by CalculateConfVersion, which yields 1, 3, 4, 5, 6, 7 or 8
	/// but never 2.
	/// </summary>
	public const int ConfVersion_UniCAN2 = 1;

	public const int ConfVersion_UniCAN3 = 2;

	public const int ConfVersion_UniCAN3_WOC = 3;

	public const int ConfVersion_UniCAN3_CanFD = 4;

	public const int ConfVersion_SKB = 5;

	public const int ConfVersion_UniCAN3_WOC_NML = 6;

	public const int ConfVersion_EvBasedChnl = 7;

	public const int ConfVersion_MQTT = 8;

	public const int ConfVersionMax = 8;

	/// <summary>
	/// Owned collections. The read-only properties hand out these live instances, so adding through
	/// them bypasses the duplicate and Id rules of the Add methods.
	/// </summary>
	private readonly Collection<Condition> conditions = new Collection<Condition>();

	/// <summary>
	/// Scratch list that exists only while Replace(ISignalSource, ISignalSource, bool) runs.
	/// UpdateChannels records each protocol channel it re-points, SetSignals moves those channels
	/// to the new DAQ list and drops them, and the list is set back to null at the end.
	/// </summary>
	private Collection<IProtocolChannel> protChannels = null!;

	private readonly Collection<IMeasureDevice> devices = new Collection<IMeasureDevice>();

	private string fileName = string.Empty;

	private readonly Collection<IFilter> filter = new Collection<IFilter>();

	private readonly Collection<IGroup> groups = new Collection<IGroup>();

	private readonly Collection<IDisplayGroup> displayGroups = new Collection<IDisplayGroup>();

	private readonly Collection<LoggerInterface> interfaces = new Collection<LoggerInterface>();

	private string name = string.Empty;

	/// <summary>
	/// Allocator for output Ids, kept in step with outputs by AddOutput (Use or Next) and
	/// RemoveOutput (Free). The other collections instead take a free Id from their current Ids via
	/// IdManager.GetAvailableId.
	/// </summary>
	private readonly IdManager outputIds = new IdManager();

	/// <summary>
	/// Keyed by LoggerOutput.Id, so an output's Id must be final before it is inserted.
	/// </summary>
	private readonly SortedList<uint, LoggerOutput> outputs = new SortedList<uint, LoggerOutput>();

	private readonly Collection<ISeries> series = new Collection<ISeries>();

	/// <summary>
	/// Next Id for a series added with Id 0. AddSeries also raises it past any explicit Id it sees,
	/// and it only grows, so AddSeries never hands out the Id of a removed series again.
	/// </summary>
	private uint nextSeriesId = 1u;

	/// <summary>
	/// Keyed by send group Id; the SendGroups property exposes only a copy of the values.
	/// </summary>
	private readonly Dictionary<uint, ISendGroup> sendGroups = new Dictionary<uint, ISendGroup>();

	/// <summary>
	/// Keyed by ISignal.Identifier; Replace(ISignal, ISignal, bool) re-keys a new signal under the
	/// old signal's Identifier.
	/// </summary>
	private readonly SortedList<uint, ISignal> signals = new SortedList<uint, ISignal>();

	/// <summary>
	/// Allocator for signal Identifiers, reserved by AddSignal and released by RemoveSignal.
	/// </summary>
	private readonly IdManager signalIds = new IdManager();

	private readonly Collection<ISignalSource> signalSources = new Collection<ISignalSource>();

	private readonly Collection<ITrigger> trigger = new Collection<ITrigger>();

	private uint startDelayBehavior;

	/// <summary>
	/// Set by AllowDeleteAll and never cleared in this class. While it is true, every IsUsing
	/// overload returns false.
	/// </summary>
	private bool configDeletionActive = false;

	public bool IncompatibleChanges { get; set; }

	public string Comment { get; set; } = string.Empty;


	/// <summary>
	/// Stores the value as given and returns it URI-unescaped, so a stored "a%20b" reads back as "a
	/// b". The setter throws ArgumentNullException for null and ArgumentException when the escaped
	/// value is not a well-formed relative or absolute URI.
	/// </summary>
	public string FileName
	{
		get
		{
			return Uri.UnescapeDataString(fileName);
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
			}
			if (!Uri.IsWellFormedUriString(Uri.EscapeUriString(value), UriKind.RelativeOrAbsolute))
			{
				MethodBase currentMethod = MethodBase.GetCurrentMethod();
				throw new ArgumentException(Resources.ArgumentExceptionValue, currentMethod.Name);
			}
			fileName = value;
		}
	}

	public uint FollowUpTime { get; set; }

	public Collection<Condition> Conditions => conditions;

	public Collection<IMeasureDevice> Devices => devices;

	public VelmerixVersion FileVersion { get; internal set; } = new VelmerixVersion("0.00");


	public VelmerixVersion FileVersionStandard { get; } = new VelmerixVersion
	{
		VersionInt = 880
	};


	public bool HasOrderedChannels { get; set; } = true;


	public Collection<IFilter> Filter => filter;

	public Collection<IGroup> Groups => groups;

	public Collection<IDisplayGroup> DisplayGroups => displayGroups;

	public Guid Guid { get; set; }

	public Guid Guid3 { get; set; }

	public bool RequiresProtection => false;

	public Collection<LoggerInterface> Interfaces => interfaces;

	public SortedList<uint, LoggerOutput> Outputs => outputs;

	/// <summary>
	/// Builds a new collection from the dictionary values on each call, so changes to the returned
	/// collection never reach the configuration; use AddSendGroup and RemoveSendGroup instead.
	/// </summary>
	public Collection<ISendGroup> SendGroups
	{
		get
		{
			Collection<ISendGroup> collection = new Collection<ISendGroup>();
			foreach (ISendGroup value in sendGroups.Values)
			{
				collection.Add(value);
			}
			return collection;
		}
	}

	/// <summary>
	/// Read-only wrapper over the live series list. It reflects later adds and removals but cannot
	/// change them; Replace calls Contains on it.
	/// </summary>
	public ReadOnlyCollection<ISeries> Series => new ReadOnlyCollection<ISeries>(series);

	/// <summary>
	/// Live list; inserting into it directly skips the Identifier reservation that AddSignal
	/// performs.
	/// </summary>
	public SortedList<uint, ISignal> Signals => signals;

	public Collection<ISignalSource> SignalSources => signalSources;

	public SignalNameDecoration SignalNameDecorationDef { get; } = new SignalNameDecoration
	{
		Active = false,
		Features = SignalNameDecoration.eFeatures.None
	};


	public uint StartDelay { get; set; }

	public Collection<ITrigger> Trigger => trigger;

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
				throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
			}
			name = value;
		}
	}

	public ProjectSummary Summary { get; internal set; }


	public uint WakeOnK15 { get; set; }

	public IAutoWake? AutoWake { get; set; }

	public IRtcUpdate? RtcUpdate { get; set; }

	public IWakeOnCan? WakeOnCan { get; set; }

	public IPowerOff? PowerOff { get; set; }

	public uint IgtMinTime { get; set; }

	/// <summary>
	/// Values above 2 are replaced by 0, so setting 3 stores 0 while 0, 1 and 2 are kept. Any value
	/// above 0 raises both API levels.
	/// </summary>
	public uint StartDelayBehavior
	{
		get
		{
			return startDelayBehavior;
		}
		set
		{
			if (value > 2)
			{
				value = 0u;
			}
			startDelayBehavior = value;
		}
	}

	public bool PowerEnable { get; set; }

	/// <summary>
	/// Raised synchronously through OnReplaceError during Replace, once for each element that could
	/// not be carried over. The arguments name the failing element and the context it came from.
	/// </summary>
	public event EventHandler<ReplaceErrorEventArgs>? ReplaceErrorEvent;

	/// <summary>
	/// Rejects the same instance, or another condition with the same nonzero Id. The scan also
	/// collects every existing Id. A condition arriving with Id 0 is appended first and then given
	/// an Id that IdManager.GetAvailableId picks from that list, so several conditions can arrive
	/// with 0 without conflict.
	/// </summary>
	public void AddCondition(Condition condition)
	{
		if (condition == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		List<uint> list = new List<uint>();
		foreach (Condition existing in conditions)
		{
			if (object.ReferenceEquals(condition, existing) || (condition.Id == existing.Id && condition.Id != 0))
			{
				ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
			}
			list.Add(existing.Id);
		}
		conditions.Add(condition);
		if (condition.Id == 0)
		{
			condition.Id = IdManager.GetAvailableId(list);
		}
	}

	/// <summary>
	/// Same duplicate rule and Id assignment as AddCondition, applied to devices. Replace re-adds a
	/// new device that carries the old device's Id, which passes only because the old device is
	/// removed first.
	/// </summary>
	public void AddDevice(IMeasureDevice device)
	{
		if (device == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		List<uint> list = new List<uint>();
		foreach (IMeasureDevice existing in devices)
		{
			if (object.ReferenceEquals(device, existing) || (device.Id == existing.Id && device.Id != 0))
			{
				ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
			}
			list.Add(existing.Id);
		}
		devices.Add(device);
		if (device.Id == 0)
		{
			device.Id = IdManager.GetAvailableId(list);
		}
	}

	/// <summary>
	/// Works like AddCondition on the filter Identifier. The parameter shadows the field, hence
	/// this.filter for the stored list.
	/// </summary>
	public void AddFilter(IFilter filter)
	{
		if (filter == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		List<uint> list = new List<uint>();
		foreach (IFilter item in this.filter)
		{
			if (object.ReferenceEquals(filter, item) || (filter.Identifier == item.Identifier && filter.Identifier != 0))
			{
				ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
			}
			list.Add(item.Identifier);
		}
		this.filter.Add(filter);
		if (filter.Identifier == 0)
		{
			filter.Identifier = IdManager.GetAvailableId(list);
		}
	}

	/// <summary>
	/// Besides the instance and nonzero Identifier checks, also rejects a group whose ShortName
	/// equals that of any stored group, which keeps short names unique in the list.
	/// </summary>
	public void AddGroup(IGroup group)
	{
		if (group == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		List<uint> list = new List<uint>();
		foreach (IGroup existing in groups)
		{
			if (object.ReferenceEquals(group, existing) || (group.Identifier == existing.Identifier && group.Identifier != 0) || group.ShortName == existing.ShortName)
			{
				ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
			}
			list.Add(existing.Identifier);
		}
		groups.Add(group);
		if (group.Identifier == 0)
		{
			group.Identifier = IdManager.GetAvailableId(list);
		}
	}

	/// <summary>
	/// Only the same instance is rejected and no Id is assigned, so two display groups with equal
	/// content can both be added.
	/// </summary>
	public void AddDisplayGroup(IDisplayGroup dGrp)
	{
		if (dGrp == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		foreach (IDisplayGroup item in displayGroups)
		{
			if (object.ReferenceEquals(dGrp, item))
			{
				ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
			}
		}
		displayGroups.Add(dGrp);
	}

	/// <summary>
	/// Same duplicate rule and Id assignment as AddCondition, applied to interfaces.
	/// </summary>
	public void AddInterface(LoggerInterface iface)
	{
		if (iface == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		List<uint> list = new List<uint>();
		foreach (LoggerInterface existing in interfaces)
		{
			if (object.ReferenceEquals(iface, existing) || (iface.Id == existing.Id && iface.Id != 0))
			{
				ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
			}
			list.Add(existing.Id);
		}
		interfaces.Add(iface);
		if (iface.Id == 0)
		{
			iface.Id = IdManager.GetAvailableId(list);
		}
	}

	/// <summary>
	/// Outputs draw Ids from the outputIds allocator instead of a scan. An explicit Id is accepted
	/// only if no output is stored under it and the allocator still reports it available; it is
	/// then reserved. An Id of 0 takes outputIds.Next() before the output is inserted under that
	/// key.
	/// </summary>
	public void AddOutput(LoggerOutput output)
	{
		if (output == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (output.Id != 0 && (outputs.ContainsKey(output.Id) || !outputIds.IsAvailable(output.Id)))
		{
			ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
			throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
		}
		if (output.Id != 0)
		{
			outputIds.Use(output.Id);
		}
		else
		{
			output.Id = outputIds.Next();
		}
		outputs.Add(output.Id, output);
	}

	/// <summary>
	/// A nonzero Id is checked against the dictionary keys before the instance scan. Unlike the
	/// collection-backed Add methods, the Id is assigned before insertion, because the dictionary
	/// key must be the final Id.
	/// </summary>
	public void AddSendGroup(ISendGroup group)
	{
		if (group == null)
		{
			throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod()!, 0);
		}
		if (group.Id != 0 && sendGroups.ContainsKey(group.Id))
		{
			throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod()!, 0);
		}
		List<uint> list = new List<uint>();
		foreach (ISendGroup existing in sendGroups.Values)
		{
			if (object.ReferenceEquals(group, existing) || (group.Id == existing.Id && group.Id != 0))
			{
				ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
			}
			list.Add(existing.Id);
		}
		if (group.Id == 0)
		{
			group.Id = IdManager.GetAvailableId(list);
		}
		sendGroups.Add(group.Id, group);
	}

	/// <summary>
	/// Adding a series that is already in the list does nothing and logs only when that series
	/// still has Id 0. A Pdu first pulls in its containing series, so a container added this way
	/// gets its Id first. Example with nextSeriesId 1: adding Id 7 sets it to 8, adding Id 0 then
	/// assigns 8 and moves it to 9, and adding Id 3 afterwards leaves it at 9.
	/// </summary>
	public void AddSeries(ISeries ser)
	{
		if (ser == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (series.Contains(ser))
		{
			if (ser.Id == 0)
			{
				LLog.Error("RecordingConfiguration.AddSeries: (Doppelt) hinzugefügtes Element hat keine gültige ID: Serie='" + (ser.Name ?? "--") + "'");
			}
			return;
		}
		if (ser is IArFrame iArFrame)
		{
			AddSuperSeries(iArFrame);
		}
		else if (ser is Pdu pdu)
		{
			AddSuperSeries(pdu);
		}
		if (ser.Id > 0)
		{
			nextSeriesId = Math.Max(ser.Id + 1, nextSeriesId);
		}
		else
		{
			ser.Id = nextSeriesId++;
		}
		series.Add(ser);
	}

	private void AddSuperSeries(IArFrame arFrame)
	{
	}

	/// <summary>
	/// Adds the containing frame or PDU through AddSeries, which returns early if it is already
	/// present, then registers this PDU in the container's ContainedPdus once. A PDU without a
	/// container is left alone.
	/// </summary>
	private void AddSuperSeries(Pdu pdu)
	{
		IFrameOrPdu containedBy = pdu.ContainedBy;
		if (containedBy != null)
		{
			AddSeries(containedBy);
			if (!containedBy.ContainedPdus.Contains(pdu))
			{
				containedBy.ContainedPdus.Add(pdu);
			}
		}
	}

	/// <summary>
	/// Mirrors AddOutput with the signalIds allocator. An explicit Identifier that is already a
	/// key, or that the allocator no longer offers, throws. Otherwise it is reserved, and 0 takes
	/// signalIds.Next().
	/// </summary>
	public void AddSignal(ISignal signal)
	{
		if (signal == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (signal.Identifier != 0 && (signals.ContainsKey(signal.Identifier) || !signalIds.IsAvailable(signal.Identifier)))
		{
			ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
			throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
		}
		if (signal.Identifier != 0)
		{
			signalIds.Use(signal.Identifier);
		}
		else
		{
			signal.Identifier = signalIds.Next();
		}
		if (signals.ContainsKey(signal.Identifier))
		{
			signals[signal.Identifier] = signal;
		}
		else
		{
			signals.Add(signal.Identifier, signal);
		}
	}

	/// <summary>
	/// Only the same instance is rejected, so two sources may share a nonzero Id. An Id of 0 gets a
	/// free Id as in AddCondition.
	/// </summary>
	public void AddSignalSource(ISignalSource signalSource)
	{
		if (signalSource == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		List<uint> list = new List<uint>();
		foreach (ISignalSource existing in signalSources)
		{
			if (object.ReferenceEquals(signalSource, existing))
			{
				ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
			}
			list.Add(existing.Id);
		}
		signalSources.Add(signalSource);
		if (signalSource.Id == 0)
		{
			signalSource.Id = IdManager.GetAvailableId(list);
		}
	}

	/// <summary>
	/// Rejects any trigger whose Id equals a stored trigger's Id, zero included, and has no
	/// separate instance check. A second trigger with Id 0 is therefore refused while a stored
	/// trigger still has Id 0. Otherwise the trigger is appended and, if its Id is 0, given a free
	/// Id from the scanned list.
	/// </summary>
	public void AddTrigger(ITrigger trigger)
	{
		if (trigger == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		List<uint> list = new List<uint>();
		foreach (ITrigger item in this.trigger)
		{
			if (item.Id == trigger.Id)
			{
				ParameterInfo[] parameters = MethodBase.GetCurrentMethod().GetParameters();
				throw new ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
			}
			list.Add(item.Id);
		}
		this.trigger.Add(trigger);
		if (trigger.Id == 0)
		{
			trigger.Id = IdManager.GetAvailableId(list);
		}
	}

	/// <summary>
	/// Dispatches on the runtime type. The as casts make overload resolution choose
	/// FindUsers(ISignal) or FindUsers(CcpRaster) instead of recursing into this method. Any other
	/// element, including null, yields null rather than an empty collection.
	/// </summary>
	public Collection<object> FindUsers(object element)
	{
		Collection<object> result = null;
		if (element is ISignal)
		{
			result = FindUsers(element as ISignal);
		}
		else if (element is CcpRaster)
		{
			result = FindUsers(element as CcpRaster);
		}
		return result;
	}

	/// <summary>
	/// Linear search that returns null when no series has the Id; if several share it, the first in
	/// insertion order wins.
	/// </summary>
	public ISeries? FindSeries(uint serId)
	{
		return series.FirstOrDefault((ISeries ser) => ser.Id == serId);
	}

	public IMeasureDevice? FindDevice(uint devId)
	{
		return devices.FirstOrDefault((IMeasureDevice dev) => dev.Id == devId);
	}

	/// <summary>
	/// Refuses a condition that appears in the on or off list of any group's trigger. Returns false
	/// when the condition was not stored.
	/// </summary>
	public bool RemoveCondition(Condition condition)
	{
		if (condition == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (IsUsing(condition))
		{
			MethodBase.GetCurrentMethod();
			throw new InvalidOperationException(Resources.InvalidOperationExceptionTrigger);
		}
		return conditions.Remove(condition);
	}

	/// <summary>
	/// Refuses a device whose signals are in use. Otherwise each of its signals leaves the signal
	/// list, their series are gathered by Id so each is removed once, the device's own signal list
	/// is emptied, and the series go last. RemoveSeries still applies its own in-use check and
	/// throws for a series with a used signal.
	/// </summary>
	public bool RemoveDevice(IMeasureDevice device)
	{
		if (device == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (IsUsing(device))
		{
			MethodBase.GetCurrentMethod();
			throw new InvalidOperationException(Resources.InvalidOperationExceptionDevice);
		}
		Dictionary<uint, ISeries> dictionary = new Dictionary<uint, ISeries>();
		foreach (ISignal signal in device.Signals)
		{
			RemoveSignal(signal);
			foreach (ISeries series in signal.Series)
			{
				if (!dictionary.ContainsKey(series.Id))
				{
					dictionary.Add(series.Id, series);
				}
			}
		}
		device.Signals.Clear();
		foreach (ISeries value in dictionary.Values)
		{
			RemoveSeries(value);
		}
		return devices.Remove(device);
	}

	/// <summary>
	/// Refuses a filter that a MessageGroup or a FilterCondition references. These checks do not
	/// depend on configDeletionActive, so AllowDeleteAll does not lift them.
	/// </summary>
	public bool RemoveFilter(IFilter filter)
	{
		if (filter == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		foreach (IGroup group in groups)
		{
			if (group is MessageGroup && (group as MessageGroup).Filter == filter)
			{
				MethodBase.GetCurrentMethod();
				throw new InvalidOperationException(Resources.InvalidOperationExceptionFilterGroup);
			}
		}
		foreach (Condition condition in conditions)
		{
			if (condition is FilterCondition && (condition as FilterCondition).Filter == filter)
			{
				MethodBase.GetCurrentMethod();
				throw new InvalidOperationException(Resources.InvalidOperationExceptionFilterCondition);
			}
		}
		return this.filter.Remove(filter);
	}

	/// <summary>
	/// No usage check; returns false only when the group is not stored.
	/// </summary>
	public bool RemoveGroup(IGroup group)
	{
		if (group == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		return groups.Remove(group);
	}

	public bool RemoveDisplayGroup(IDisplayGroup group)
	{
		if (group == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		return displayGroups.Remove(group);
	}

	/// <summary>
	/// Removes every signal source the interface lists through RemoveSignalSource, which also
	/// removes their devices. IsUsing(ISignalSource) counts any stored interface that lists a
	/// source. A stored interface with at least one source therefore counts as in use and throws
	/// here, unless AllowDeleteAll was called.
	/// </summary>
	public bool RemoveInterface(LoggerInterface iface)
	{
		if (iface == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (IsUsing(iface))
		{
			MethodBase.GetCurrentMethod();
			throw new InvalidOperationException(Resources.InvalidOperationExceptionInterface);
		}
		foreach (ISignalSource item in iface.SignalSource)
		{
			RemoveSignalSource(item);
		}
		return interfaces.Remove(iface);
	}

	/// <summary>
	/// Removes whatever output is stored under output.Id, and frees that Id in the allocator only
	/// when an entry was actually removed.
	/// </summary>
	public bool RemoveOutput(LoggerOutput output)
	{
		if (output == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		bool removed = outputs.Remove(output.Id);
		if (removed)
		{
			outputIds.Free(output.Id);
		}
		return removed;
	}

	/// <summary>
	/// Removal is by key, not by instance. It throws ArgumentException when no send group is stored
	/// under the Id, so it returns true or throws.
	/// </summary>
	public bool RemoveSendGroup(ISendGroup group)
	{
		if (group == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (!sendGroups.ContainsKey(group.Id))
		{
			throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod()!, 0);
		}
		return sendGroups.Remove(group.Id);
	}

	/// <summary>
	/// Refuses a series with any used signal; the series' signals stay in the signal list.
	/// </summary>
	public bool RemoveSeries(ISeries series)
	{
		if (series == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (IsUsing(series))
		{
			MethodBase.GetCurrentMethod();
			throw new InvalidOperationException(Resources.InvalidOperationExceptionSeries);
		}
		return this.series.Remove(series);
	}

	/// <summary>
	/// Removes only when the entry stored under the signal's Identifier is this same instance. A
	/// different signal sharing that Identifier stays, and the Identifier is not freed.
	/// </summary>
	public bool RemoveSignal(ISignal signal)
	{
		if (signal == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (IsUsing(signal))
		{
			MethodBase.GetCurrentMethod();
			throw new InvalidOperationException(Resources.InvalidOperationExceptionSignal);
		}
		bool removed = signals.ContainsKey(signal.Identifier) && signals[signal.Identifier] == signal && signals.Remove(signal.Identifier);
		if (removed)
		{
			signalIds.Free(signal.Identifier);
		}
		return removed;
	}

	/// <summary>
	/// Refuses a source that any stored interface lists, or that a device with used signals comes
	/// from. Otherwise every device whose Source is this source is removed before the source
	/// itself.
	/// </summary>
	public bool RemoveSignalSource(ISignalSource signalSource)
	{
		if (signalSource == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (IsUsing(signalSource))
		{
			MethodBase.GetCurrentMethod();
			throw new InvalidOperationException(Resources.InvalidOperationExceptionSignalSource);
		}
		// RemoveDevice changes the devices collection, so the loop walks a copied array rather
		// than the collection it would modify.
		IMeasureDevice[] array = new IMeasureDevice[devices.Count];
		devices.CopyTo(array, 0);
		foreach (IMeasureDevice measureDevice in array)
		{
			if (measureDevice.Source == signalSource)
			{
				RemoveDevice(measureDevice);
			}
		}
		return signalSources.Remove(signalSource);
	}

	/// <summary>
	/// Refuses a trigger that a group uses or that an output takes as Input.
	/// </summary>
	public bool RemoveTrigger(ITrigger trigger)
	{
		if (trigger == null)
		{
			throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
		}
		if (IsUsing(trigger))
		{
			MethodBase.GetCurrentMethod();
			throw new InvalidOperationException(Resources.InvalidOperationExceptionTrigger);
		}
		return this.trigger.Remove(trigger);
	}

	/// <summary>
	/// The non-checking form, which performs the swap.
	/// </summary>
	public bool Replace(ISignalSource oldSource, ISignalSource newSource)
	{
		return Replace(oldSource, newSource, checking: false);
	}

	/// <summary>
	/// Pairs old and new devices by Name and hands each pair to Replace(IMeasureDevice,
	/// IMeasureDevice, bool). Each matched new device is dropped from the local list, so what
	/// remains afterwards are devices new to the configuration. With checking true, the steps
	/// guarded by !checking are skipped, and the result and error events tell whether the swap
	/// would succeed. Returns false if any part failed.
	/// </summary>
	public bool Replace(ISignalSource oldSource, ISignalSource newSource, bool checking)
	{
		bool result = true;
		// Fresh scratch list for this run; UpdateChannels fills it and SetSignals drains it.
		protChannels = new Collection<IProtocolChannel>();
		// Working copies, because the loops remove matched entries with RemoveAt(i--) or
		// RemoveAt(j--). Stepping the index back keeps the element that shifts into the freed slot
		// from being skipped.
		Collection<IMeasureDevice> oldDevices = Duplicate(oldSource.Devices);
		Collection<IMeasureDevice> newDevices = Duplicate(newSource.Devices);
		for (int i = 0; i < oldDevices.Count; i++)
		{
			bool replaced = false;
			bool found = false;
			for (int j = 0; j < newDevices.Count; j++)
			{
				if (oldDevices[i].Name == newDevices[j].Name)
				{
					// Both arguments are typed IMeasureDevice, so this binds to the IMeasureDevice
					// overload, which reaches the ProtocolDevice overload itself for protocol
					// devices.
					replaced = Replace(oldDevices[i], newDevices[j], checking);
					newDevices.RemoveAt(j--);
					result &= replaced;
					found = true;
					break;
				}
			}
			// An old device that was not replaced but still has used signals stays and is
			// reported. If no new device even shared its name, each signal is reported as well.
			// The test count++ > 100 lets 101 signal events through, and the 102nd signal produces
			// a single MAXSTOP event and ends the listing.
			if (!replaced && IsUsing(oldDevices[i]))
			{
				ReplaceErrorEventArgs e = new ReplaceErrorEventArgs(oldDevices[i], oldSource, newSource);
				OnReplaceError(e);
				result = false;
				if (!found)
				{
					int count = 0;
					foreach (ISignal signal in oldDevices[i].Signals)
					{
						if (count++ > 100)
						{
							e = new ReplaceErrorEventArgs(signal, oldDevices[i], "MAXSTOP");
							OnReplaceError(e);
							break;
						}
						e = new ReplaceErrorEventArgs(signal, oldDevices[i], null);
						OnReplaceError(e);
					}
				}
			}
			else if (!checking)
			{
				// Reached for a replaced device, whose old instance Replace already took out of
				// devices, or for an unreplaced device without used signals. In the second case
				// its signals and series are removed too.
				devices.Remove(oldDevices[i]);
				if (!replaced)
				{
					foreach (ISignal signal in oldDevices[i].Signals)
					{
						RemoveSignal(signal);
					}
					foreach (ISeries oldSeries in oldDevices[i].Series)
					{
						RemoveSeries(oldSeries);
					}
				}
				oldDevices.RemoveAt(i--);
			}
		}
		// New devices that matched nothing are registered along with all their signals and any
		// series not yet present.
		if (!checking)
		{
			foreach (IMeasureDevice newDevice in newDevices)
			{
				AddDevice(newDevice);
				foreach (ISignal signal in newDevice.Signals)
				{
					AddSignal(signal);
					foreach (ISeries ser in signal.Series)
					{
						if (!Series.Contains(ser))
						{
							AddSeries(ser);
						}
					}
				}
			}
			// Every interface that listed the old source now lists the new one. The new source
			// takes the old Id and is appended to signalSources, so its position in that list can
			// change.
			foreach (LoggerInterface @interface in Interfaces)
			{
				if (@interface.SignalSource.Contains(oldSource))
				{
					@interface.SignalSource.Remove(oldSource);
					@interface.SignalSource.Add(newSource);
				}
			}
			signalSources.Remove(oldSource);
			newSource.Id = oldSource.Id;
			signalSources.Add(newSource);
		}
		// Clearing and nulling ends the scratch list's lifetime for this run.
		protChannels.Clear();
		protChannels = null;
		return result;
	}

	/// <summary>
	/// Starts at 1 and runs feature checks roughly from the highest level down; each is guarded by
	/// level &lt; n, so it can only raise the result. Most checks assign directly, but the level
	/// &lt; 10 block uses Math.Max and can lift an earlier 7 or 8 to 10. Example: with RtcUpdate
	/// set and one send group the result is 12, and the send group check is skipped because 12 is
	/// not below 8.
	/// </summary>
	public int CalculateApiLevel()
	{
		int level = 1;
		// A power-off trigger, a WakeOnCan, an IgtMinTime above 0, any StartDelayBehavior above 0,
		// or PowerEnable each end the calculation at 16.
		if (level < 16 && (PowerOff?.Trigger != null || WakeOnCan != null || IgtMinTime > 0 || StartDelayBehavior > 0 || PowerEnable))
		{
			level = 16;
		}
		// A CAN interface counts only when it is Active and uses one of the four options; any
		// active Ethernet interface counts too. Null interfaces yield null hardware, which OfType
		// drops.
		if (level < 16 && (Interfaces.Select((LoggerInterface intf) => intf?.HWInterface).OfType<Can>().Any((Can ii) => ii.Active && (ii.LocalEcho || ii.RecvEFrames || ii.WakeUp || ii.FdMode)) || Interfaces.Select((LoggerInterface intf) => intf?.HWInterface).OfType<Ethernet>().Any((Ethernet ii) => ii.Active)))
		{
			level = 16;
		}
		// Any EvChannelGroup, whatever its trigger, also gives 16.
		if (level < 16 && Groups?.Any((IGroup grp) => grp is EvChannelGroup) == true)
		{
			level = 16;
		}
		// A seed key on a protocol device's protocol, or on an active CCP block, gives 15
		// (ApiLevelVectorSkb).
		if (level < 15)
		{
			foreach (IMeasureDevice device in Devices)
			{
				if (device is ProtocolDevice protocolDevice)
				{
					if (protocolDevice.Protocol.SeedKeyType > 0)
					{
						level = 15;
						break;
					}
					if (device is CcpDevice ccpDevice && ccpDevice.Block?.Active == true && ccpDevice.Block.SeedKeyType > 0)
					{
						level = 15;
						break;
					}
				}
			}
		}
		// An active CAN interface with J1939Coexistence gives 14.
		if (level < 14)
		{
			foreach (LoggerInterface loggerInterface in interfaces)
			{
				if (loggerInterface.HWInterface is Can can && can.Active && can.J1939Coexistence)
				{
					level = 14;
					break;
				}
			}
		}
		// Scans channel groups with one dictionary shared across groups. An OBD2 diagnose signal
		// gives 13 and stops both loops. A signal feeding two channels that differ in Rate,
		// initial value or error value gives 11. Because InitialValue and ErrorValue are
		// dereferenced with the null-forgiving operator, both must be set on channels that repeat
		// a signal.
		if (level < 13)
		{
			bool multiSource = false;
			bool hasObd2 = false;
			Dictionary<ISignal, Channel> dictionary = new Dictionary<ISignal, Channel>();
			foreach (IGroup group in Groups)
			{
				if (!(group is ChannelGroup channelGroup))
				{
					continue;
				}
				foreach (Channel channel in channelGroup.Signals)
				{
					ISignal source = channel.Signal;
					if (source is DiagnoseSignal && source.MeasureDevice is Obd2DiagDevice)
					{
						hasObd2 = true;
						break;
					}
					dictionary.TryGetValue(source, out Channel? existing);
					if (existing != null)
					{
						multiSource = multiSource || existing.Rate != channel.Rate || existing.InitialValue!.CurrentValue != channel.InitialValue!.CurrentValue || existing.ErrorValue!.CurrentValue != channel.ErrorValue!.CurrentValue;
					}
					else
					{
						dictionary.Add(source, channel);
					}
				}
				if (multiSource | hasObd2)
				{
					break;
				}
			}
			if (hasObd2)
			{
				level = 13;
			}
			else if (multiSource)
			{
				level = 11;
			}
		}
		// A configured RtcUpdate gives 12 and can lift the 11 set just above.
		if (level < 12 && RtcUpdate != null)
		{
			level = 12;
		}
		// Any DAQ list with MultipleOdtEntryUsage, or an AutoWake mode other than 0, gives 11.
		if (level < 11)
		{
			bool multipleOdt = false;
			foreach (IMeasureDevice device in Devices)
			{
				if (!(device is ProtocolDevice protocolDevice))
				{
					continue;
				}
				foreach (DaqList daqList in protocolDevice.Daq.DaqLists)
				{
					multipleOdt = daqList.MultipleOdtEntryUsage;
					if (multipleOdt)
					{
						break;
					}
				}
				if (multipleOdt)
				{
					break;
				}
			}
			if (AutoWake != null && AutoWake.AutoWakeMode != 0)
			{
				multipleOdt = true;
			}
			level = (multipleOdt ? 11 : level);
		}
		// An XCP device with at least one used DAQ list gives 9.
		if (level < 9)
		{
			foreach (IMeasureDevice device in Devices)
			{
				if (device is XcpDevice xcpDevice)
				{
					bool found = false;
					foreach (DaqList daqList in xcpDevice.Daq.DaqLists)
					{
						if (daqList.Used)
						{
							level = 9;
							found = true;
							break;
						}
					}
					if (found)
					{
						break;
					}
				}
			}
		}
		// Any send group gives 8.
		if (level < 8 && sendGroups.Count > 0)
		{
			level = 8;
		}
		// One set collects both group triggers and output inputs. A group without a trigger, an
		// output without an Input, or any trigger seen twice, whether across groups, across
		// outputs or between a group and an output, gives 7.
		if (level < 7)
		{
			bool triggerShared = false;
			HashSet<ITrigger> hashSet = new HashSet<ITrigger>();
			foreach (IGroup group in Groups)
			{
				if (group.Trigger == null || hashSet.Contains(group.Trigger))
				{
					triggerShared = true;
					break;
				}
				hashSet.Add(group.Trigger);
			}
			if (!triggerShared)
			{
				foreach (KeyValuePair<uint, LoggerOutput> output in Outputs)
				{
					if (output.Value.Input == null || hashSet.Contains(output.Value.Input))
					{
						triggerShared = true;
						break;
					}
					hashSet.Add(output.Value.Input);
				}
			}
			if (triggerShared)
			{
				level = 7;
			}
		}
		// Checked per protocol device: an active block gives at least 10 and stops the scan, a
		// device trigger gives at least 7, and a CCP DAQ without DaqConsistency gives at least 5.
		// Math.Max never lowers a level set earlier.
		if (level < 10)
		{
			foreach (IMeasureDevice device in Devices)
			{
				if (!(device is ProtocolDevice protocolDevice))
				{
					continue;
				}
				if (protocolDevice.Block != null && protocolDevice.Block.Active)
				{
					level = Math.Max(10, level);
					break;
				}
				if (protocolDevice.Trigger != null)
				{
					level = Math.Max(7, level);
				}
				if (protocolDevice.Daq is CcpDaq ccpDaq && !ccpDaq.DaqConsistency)
				{
					level = Math.Max(5, level);
				}
			}
		}
		// A condition gives 6 when it is a DirectedChangeCondition or has an ActivationCount above
		// 0, and it also sits in a group trigger's on or off list.
		if (level < 6)
		{
			foreach (Condition condition in Conditions)
			{
				if ((condition is DirectedChangeCondition || condition.ActivationCount > 0) && IsUsing(condition))
				{
					level = 6;
					break;
				}
			}
		}
		// A trigger other than AlwaysOffTrigger with a FollowUpTime above 0 gives 3.
		if (level < 3)
		{
			foreach (ITrigger item in Trigger)
			{
				if (!(item is AlwaysOffTrigger) && item.FollowUpTime > 0)
				{
					level = 3;
					break;
				}
			}
		}
		// A channel group whose trigger is not an AlwaysOffTrigger and that contains a CcpChannel
		// gives 2.
		if (level < 2)
		{
			bool found = false;
			foreach (IGroup group in groups)
			{
				if (!(group is ChannelGroup channelGroup) || channelGroup.Trigger is AlwaysOffTrigger)
				{
					continue;
				}
				foreach (ISignal signal in channelGroup.Signals)
				{
					if (signal is CcpChannel)
					{
						level = 2;
						found = true;
						break;
					}
				}
				if (found)
				{
					break;
				}
			}
		}
		return level;
	}

	/// <summary>
	/// Derives the second scale the same way: it starts at 1 and raises the level through checks
	/// guarded by level &lt; n. Example: a CAN interface in FD mode plus a WakeOnCan with
	/// NoMessageLost gives 7, and the FD check is skipped because 7 is not below 3.
	/// </summary>
	public int CalculateApiLevel3()
	{
		int level = 1;
		// Any MQTT channel display group gives 11.
		if (level < 11 && ((IEnumerable<IDisplayGroup>)DisplayGroups)?.Any((IDisplayGroup grp) => grp is MqttChannelDisplayGroup) == true)
		{
			level = 11;
		}
		// A ParameterGroup series whose IsCanFd is not false gives 10.
		if (level < 10 && Series?.Any((ISeries sr) => sr is ParameterGroup { IsCanFd: not false }) == true)
		{
			level = 10;
		}
		// Gives 8 for an EvChannelGroup whose trigger is not AlwaysOffTrigger, or for more than 8
		// such active channel groups or message groups. It also gives 8 for an A2L source holding
		// an XCP device that expects a sync state beyond DontCare or supports packed mode in a DAQ
		// list or raster. Example: 9 active channel groups and 3 message groups give 8.
		if (level < 8)
		{
			bool gatewaySource = false;
			if (!(Groups?.Count((IGroup grp) => grp is EvChannelGroup && !(grp.Trigger is AlwaysOffTrigger)) > 0))
			{
				IEnumerable<IGroup>? channelGroups = Groups?.Where((IGroup grp) => grp is ChannelGroup && !(grp.Trigger is AlwaysOffTrigger));
				int channelGroupCount = ((channelGroups != null) ? channelGroups.Count() : 0);
				IEnumerable<IGroup>? messageGroups = Groups?.Where((IGroup grp) => grp is MessageGroup && !(grp.Trigger is AlwaysOffTrigger));
				int messageGroupCount = ((messageGroups != null) ? messageGroups.Count() : 0);
				if (channelGroupCount > 8 || messageGroupCount > 8)
				{
					gatewaySource = true;
				}
			}
			else
			{
				gatewaySource = true;
			}
			if (!gatewaySource)
			{
				foreach (ISignalSource signalSource in SignalSources)
				{
					if (!(signalSource is A2LStorage a2lStorage))
					{
						continue;
					}
					foreach (IMeasureDevice item in a2lStorage.Devices)
					{
						if (item is XcpDevice xcpDevice)
						{
							if (xcpDevice.ExpectedSynch > eXcpSyncState.DontCare)
							{
								gatewaySource = true;
								break;
							}
							foreach (DaqList daqList in xcpDevice.Daq.DaqLists)
							{
								if ((daqList as XcpDaqList)?.PackedModeSupported == true)
								{
									gatewaySource = true;
									break;
								}
							}
							if (gatewaySource)
							{
								break;
							}
							foreach (Raster raster in xcpDevice.Daq.Rasters)
							{
								if ((raster as XcpRaster)?.PackedModeSupported == true)
								{
									gatewaySource = true;
									break;
								}
							}
						}
						if (gatewaySource)
						{
							break;
						}
					}
					if (gatewaySource)
					{
						break;
					}
				}
			}
			if (gatewaySource)
			{
				level = 8;
			}
		}
		// A WakeOnCan with NoMessageLost gives 7.
		if (level < 7 && WakeOnCan?.NoMessageLost == true)
		{
			level = 7;
		}
		// An AutosarStorage source, or any source with HasArPdus true, gives 6.
		if (level < 6 && SignalSources.Any((ISignalSource sigst) => sigst is AutosarStorage || sigst.HasArPdus))
		{
			level = 6;
		}
		// The same seed key test that gives 15 in CalculateApiLevel gives 4 here.
		if (level < 4)
		{
			foreach (IMeasureDevice device in Devices)
			{
				if (device is ProtocolDevice protocolDevice)
				{
					if (protocolDevice.Protocol.SeedKeyType > 0)
					{
						level = 4;
						break;
					}
					if (device is CcpDevice ccpDevice && ccpDevice.Block?.Active == true && ccpDevice.Block.SeedKeyType > 0)
					{
						level = 4;
						break;
					}
				}
			}
		}
		// FD mode, LocalEcho or RecvEFrames give 3. Unlike in CalculateApiLevel, these tests
		// ignore whether the interface is Active.
		if (level < 3 && Interfaces.Select((LoggerInterface intf) => intf?.HWInterface).OfType<Can>().Any((Can ii) => ii.FdMode))
		{
			level = 3;
		}
		if (level < 3 && Interfaces.Select((LoggerInterface intf) => intf?.HWInterface).OfType<Can>().Any((Can ii) => ii.LocalEcho || ii.RecvEFrames))
		{
			level = 3;
		}
		// The power and wake settings that push CalculateApiLevel to 16 give 2 here, as does CAN
		// WakeUp on any interface.
		if (level < 2 && (WakeOnCan != null || (PowerOff != null && PowerOff.Trigger != null) || IgtMinTime > 0 || StartDelayBehavior > 0 || PowerEnable))
		{
			level = 2;
		}
		if (level < 2 && Interfaces.Select((LoggerInterface intf) => intf?.HWInterface).OfType<Can>().Any((Can ii) => ii.WakeUp))
		{
			level = 2;
		}
		return level;
	}

	/// <summary>
	/// Combines both levels into a configuration version. A first level of 16 is treated as 1
	/// beforehand, so for those features only the second scale decides. Traces: levels (16, 2) give
	/// 3; (15, 1) fails the first test because 15 exceeds 14 and ends at the &lt;= 7 test with 6;
	/// (1, 11) falls through to 8.
	/// </summary>
	public int CalculateConfVersion()
	{
		int apiLevel = CalculateApiLevel();
		int apiLevel3 = CalculateApiLevel3();
		if (apiLevel == 16)
		{
			apiLevel = 1;
		}
		// Version 1 requires both a second level of at most 1 and a first level of at most 14.
		if (apiLevel3 <= 1 && apiLevel <= 14)
		{
			return 1;
		}
		if (apiLevel3 == 2)
		{
			return 3;
		}
		if (apiLevel3 == 3)
		{
			return 4;
		}
		if (apiLevel3 == 4 && apiLevel <= 15)
		{
			return 5;
		}
		// Second levels 5 to 7 give 6, and 8 to 10 give 7.
		if (apiLevel3 <= 7)
		{
			return 6;
		}
		if (apiLevel3 <= 8)
		{
			return 7;
		}
		if (apiLevel3 <= 9)
		{
			return 7;
		}
		if (apiLevel3 <= 10)
		{
			return 7;
		}
		return 8;
	}

	/// <summary>
	/// The &amp;= operator does not short-circuit, so every condition, group and send group Check
	/// runs even after a failure, and the result is true only if all pass. Each foreach casts
	/// stored groups to AbstractGroup and send groups to AbstractSendGroup, so an element of
	/// another type throws InvalidCastException.
	/// </summary>
	internal bool Check()
	{
		bool result = true;
		foreach (Condition condition in Conditions)
		{
			result &= condition.Check();
		}
		foreach (AbstractGroup group in groups)
		{
			result &= group.Check();
		}
		foreach (AbstractSendGroup value in sendGroups.Values)
		{
			result &= value.Check();
		}
		result &= CheckSignalSourceAssociation();
		return result;
	}

	/// <summary>
	/// Raises ReplaceErrorEvent synchronously; with no subscriber, the error is dropped.
	/// </summary>
	private void OnReplaceError(ReplaceErrorEventArgs e)
	{
		this.ReplaceErrorEvent?.Invoke(this, e);
	}

	/// <summary>
	/// Shallow snapshots that let Replace prune its own working lists with RemoveAt while the
	/// source collections stay unchanged; one overload exists per collection type.
	/// </summary>
	private static Collection<T> Duplicate<T>(Collection<T> collection)
	{
		Collection<T> copy = new Collection<T>();
		foreach (T item in collection)
		{
			copy.Add(item);
		}
		return copy;
	}

	private static Collection<T> Duplicate<T>(IList<T> collection)
	{
		Collection<T> copy = new Collection<T>();
		foreach (T item in collection)
		{
			copy.Add(item);
		}
		return copy;
	}

	private static Collection<T> Duplicate<T>(ReadOnlyCollection<T> collection)
	{
		Collection<T> copy = new Collection<T>();
		foreach (T item in collection)
		{
			copy.Add(item);
		}
		return copy;
	}

	/// <summary>
	/// Walks the sources in order and fails at the first one that no interface lists. A
	/// SystemSignalStorage ends the walk with true, so sources after it are not checked. An empty
	/// source list gives true, and any other source fails when there are no interfaces.
	/// </summary>
	private bool CheckSignalSourceAssociation()
	{
		bool associated = true;
		foreach (ISignalSource signalSource in SignalSources)
		{
			if (signalSource is SystemSignalStorage)
			{
				associated = true;
				break;
			}
			associated = false;
			foreach (LoggerInterface @interface in Interfaces)
			{
				associated = @interface.SignalSource.Contains(signalSource);
				if (associated)
				{
					break;
				}
			}
			if (!associated)
			{
				break;
			}
		}
		return associated;
	}

	/// <summary>
	/// Collects range conditions on the signal and cycle conditions with a matching channel, added
	/// once per matching channel, so one condition can appear several times. It also collects
	/// stored channels whose Signal is the signal and indexed measurements that wrap it.
	/// </summary>
	private Collection<object> FindUsers(ISignal signal)
	{
		Collection<object> collection = new Collection<object>();
		foreach (Condition condition in conditions)
		{
			if (condition is RangeCondition)
			{
				RangeCondition rangeCondition = condition as RangeCondition;
				if (rangeCondition!.Signal == signal)
				{
					collection.Add(rangeCondition);
				}
			}
			else if (condition is CycleCondition)
			{
				CycleCondition cycleCondition = condition as CycleCondition;
				foreach (Channel channel in cycleCondition!.Channels)
				{
					if (channel == signal)
					{
						collection.Add(cycleCondition);
					}
				}
			}
		}
		foreach (ISignal value in signals.Values)
		{
			if (!(value is Channel channelUser))
			{
				if (value is IndexedMeasurement indexedMeasurement && indexedMeasurement.Signal == signal)
				{
					collection.Add(indexedMeasurement);
				}
			}
			else if (channelUser.Signal == signal)
			{
				collection.Add(channelUser);
			}
		}
		return collection;
	}

	/// <summary>
	/// Lists every DAQ list of any protocol device whose ActiveRaster is the given raster.
	/// </summary>
	private Collection<object> FindUsers(CcpRaster raster)
	{
		Collection<object> collection = new Collection<object>();
		foreach (IMeasureDevice device in Devices)
		{
			if (device is ProtocolDevice)
			{
				foreach (DaqList daqList in ((ProtocolDevice)device).Daq.DaqLists)
				{
					if (daqList.ActiveRaster == raster)
					{
						collection.Add(daqList);
					}
				}
			}
		}
		return collection;
	}

	/// <summary>
	/// Transfers settings from the old device first, in checking mode too, then pairs DAQ lists by
	/// the Name of their Source. Old user-defined lists never pair and are copied onto the new
	/// device instead, and an unpaired non-predefined XCP list counts as replaced. Lists that are
	/// replaced or empty leave the local copy, and the rest raise an error. This bookkeeping,
	/// result included, happens only when checking is false.
	/// </summary>
	private bool Replace(ProtocolDevice oldDevice, ProtocolDevice newDevice, bool checking)
	{
		bool result = true;
		newDevice.Transfer(oldDevice);
		Collection<DaqList> oldLists = Duplicate(oldDevice.Daq.DaqLists);
		Collection<DaqList> newLists = Duplicate(newDevice.Daq.DaqLists);
		for (int i = 0; i < oldLists.Count; i++)
		{
			bool replaced = false;
			bool found = false;
			DaqList daqList = oldLists[i];
			for (int j = 0; j < newLists.Count; j++)
			{
				// This break ends only the inner search for a user-defined list, which is handled
				// after the loop.
				if (daqList.UserDefined)
				{
					break;
				}
				DaqList oldSource = daqList.Source;
				DaqList newSource = newLists[j].Source;
				if (oldSource.Name == newSource.Name)
				{
					replaced = Replace(newDevice, daqList, newLists[j], checking);
					newLists.RemoveAt(j--);
					found = true;
					break;
				}
			}
			if (!checking)
			{
				if (!found)
				{
					if (daqList.UserDefined)
					{
						DaqList copy = oldLists[i].Copy();
						replaced = Replace(newDevice, daqList, copy, checking);
					}
					else if (daqList is XcpDaqList { Predefined: false })
					{
						replaced = true;
					}
				}
				if (replaced || daqList.Elements.Count == 0)
				{
					oldLists.RemoveAt(i--);
				}
				else
				{
					ReplaceErrorEventArgs e = new ReplaceErrorEventArgs(oldLists[i], oldDevice, newDevice);
					OnReplaceError(e);
				}
				result &= replaced;
			}
		}
		// The new block's data block becomes the memory segment named like the old data block; if
		// several segments share that name, the last one wins.
		if (newDevice.Module?.Memory != null && oldDevice.Block?.DataBlock != null && newDevice.Block != null)
		{
			foreach (MemorySegment item in newDevice.Module.Memory)
			{
				if (item.Name == oldDevice.Block.DataBlock.Name && !checking)
				{
					newDevice.Block.DataBlock = item;
				}
			}
		}
		// A separate interface is carried over only when the old device has one; otherwise the new
		// device keeps its own.
		if (oldDevice.SeparateInterface != null)
		{
			newDevice.SeparateInterface = oldDevice.SeparateInterface;
		}
		return result;
	}

	/// <summary>
	/// Takes settings from the old list unless that list is user-defined. A user-defined new list,
	/// which here is the copy made by the caller, is added to the new device's DAQ and linked back
	/// to it. SetSignals relies on the protChannels list filled earlier in the same Replace run.
	/// </summary>
	private bool Replace(ProtocolDevice newDevice, DaqList oldDaqList, DaqList newDaqList, bool checking)
	{
		if (!oldDaqList.UserDefined)
		{
			newDaqList.Transfer(oldDaqList);
		}
		if (!checking)
		{
			if (newDaqList.UserDefined)
			{
				newDevice.Daq.Add(newDaqList);
				newDaqList.Daq = newDevice.Daq;
			}
			SetRaster(oldDaqList, newDaqList);
		}
		return SetSignals(newDevice, oldDaqList, newDaqList, checking);
	}

	/// <summary>
	/// Moves one device's content to its replacement. When both devices have series, series are
	/// paired by name; otherwise signals are paired by name directly. Protocol devices then also
	/// get their DAQ lists aligned, and when not checking, the new device takes the old one's Id
	/// and replaces it in devices. Any failure raises one device-level error event at the end.
	/// </summary>
	private bool Replace(IMeasureDevice oldDevice, IMeasureDevice newDevice, bool checking)
	{
		bool result = true;
		Collection<ISeries> oldSeriesList = Duplicate(oldDevice.Series);
		Collection<ISeries> newSeriesList = Duplicate(newDevice.Series);
		if (oldSeriesList.Count > 0 && newSeriesList.Count > 0)
		{
			for (int i = 0; i < oldSeriesList.Count; i++)
			{
				string seriesName = oldSeriesList[i].Name;
				bool replaced = false;
				for (int j = 0; j < newSeriesList.Count; j++)
				{
					if (seriesName == newSeriesList[j].Name)
					{
						replaced = Replace(oldSeriesList[i], newSeriesList[j], checking);
						newSeriesList.RemoveAt(j--);
						result &= replaced;
						break;
					}
				}
				// An unpaired series with used signals blocks success and stays. One without used
				// signals is, when not checking, detached from its signals, which are removed
				// along with it.
				if (!replaced && IsUsing(oldSeriesList[i]))
				{
					result = false;
				}
				else
				{
					if (replaced || checking)
					{
						continue;
					}
					foreach (ISignal signal in oldSeriesList[i].Signals)
					{
						signal.RemoveSeries(oldSeriesList[i]);
						RemoveSignal(signal);
					}
					RemoveSeries(oldSeriesList[i]);
					oldSeriesList.RemoveAt(i--);
				}
			}
			// New series that paired with nothing are added unless already present.
			if (!checking)
			{
				foreach (ISeries ser in newSeriesList)
				{
					if (!series.Contains(ser))
					{
						AddSeries(ser);
					}
				}
			}
		}
		else
		{
			Collection<ISignal> oldSignals = Duplicate(oldDevice.Signals);
			// Signal names in the new device must be unique, because ToDictionary throws
			// ArgumentException on a repeated key. The dictionary shrinks as pairs are found, so
			// only new signals remain in it.
			Dictionary<string, ISignal> newSignals = newDevice.Signals.ToDictionary((ISignal x) => x.Name, (ISignal x) => x);
			for (int i = 0; i < oldSignals.Count; i++)
			{
				bool replaced = false;
				ISignal newSignal;
				if (newSignals.TryGetValue(oldSignals[i].Name, out newSignal))
				{
					// A new signal without an Identifier takes over the old signal's Identifier
					// and users. One that already has an Identifier counts as replaced and leaves
					// the old signal in place.
					if (newSignal.Identifier == 0)
					{
						replaced = Replace(oldSignals[i], newSignal, checking);
						result &= replaced;
						newSignals.Remove(newSignal.Name);
					}
					else
					{
						newSignals.Remove(newSignal.Name);
						replaced = true;
					}
				}
				else if (oldSignals[i].UsedBy.Count == 0)
				{
					// An unpaired signal with no users counts as replaced and is dropped.
					replaced = true;
					if (!checking)
					{
						RemoveSignal(oldSignals[i]);
						oldSignals.RemoveAt(i--);
					}
				}
				result &= replaced;
				// A signal left unreplaced is dropped when IsUsing reports it unused, which for a
				// signal with users happens only after AllowDeleteAll; otherwise an error event
				// names it.
				if (!replaced && !IsUsing(oldSignals[i]))
				{
					if (!checking)
					{
						RemoveSignal(oldSignals[i]);
						oldSignals.RemoveAt(i--);
					}
					continue;
				}
				if (!replaced)
				{
					ReplaceErrorEventArgs e = new ReplaceErrorEventArgs(oldSignals[i], oldDevice, newDevice);
					OnReplaceError(e);
				}
			}
			if (!checking)
			{
				// Remaining new signals without an Identifier are registered.
				foreach (ISignal signal in newSignals.Values)
				{
					if (signal.Identifier == 0)
					{
						AddSignal(signal);
					}
				}
			}
		}
		if (oldDevice is ProtocolDevice oldProtocolDevice && newDevice is ProtocolDevice newProtocolDevice)
		{
			result &= Replace(oldProtocolDevice, newProtocolDevice, checking);
		}
		// The old device is removed before AddDevice, so the reused Id passes its duplicate check.
		// Signals of the new device that are not yet stored under their Identifier are added
		// afterwards.
		if (!checking)
		{
			devices.Remove(oldDevice);
			newDevice.Id = oldDevice.Id;
			AddDevice(newDevice);
			foreach (ISignal signal in newDevice.Signals)
			{
				if (signal.Identifier == 0 || !Signals.ContainsKey(signal.Identifier))
				{
					AddSignal(signal);
				}
			}
		}
		if (!result)
		{
			ReplaceErrorEventArgs e = new ReplaceErrorEventArgs(oldDevice, oldDevice.Source, newDevice.Source);
			OnReplaceError(e);
		}
		return result;
	}

	/// <summary>
	/// Removing the old key before adding avoids the duplicate-key exception of SortedList.Add. The
	/// new signal inherits the Identifier, and channels and conditions are re-pointed to it. In
	/// checking mode nothing changes and true is returned.
	/// </summary>
	private bool Replace(ISignal oldSignal, ISignal newSignal, bool checking)
	{
		bool result = true;
		if (!checking)
		{
			signals.Remove(oldSignal.Identifier);
			newSignal.Identifier = oldSignal.Identifier;
			signals.Add(newSignal.Identifier, newSignal);
			UpdateChannels(oldSignal, newSignal);
			UpdateConditions(oldSignal, newSignal);
		}
		return result;
	}

	/// <summary>
	/// Pairs signals of two series by name; names in the new series must be unique for
	/// ToDictionary. Unpaired unused signals are detached from the old series even in checking mode
	/// and removed from the signal list otherwise, while unpaired used signals raise an error. When
	/// not checking, leftover new signals are added and the new series takes the old Id and
	/// replaces the old series at the end of the list.
	/// </summary>
	private bool Replace(ISeries oldSeries, ISeries newSeries, bool checking)
	{
		bool result = true;
		Collection<ISignal> oldSignals = Duplicate(oldSeries.Signals);
		Dictionary<string, ISignal> newSignals = newSeries.Signals.ToDictionary((ISignal x) => x.Name, (ISignal x) => x);
		for (int i = 0; i < oldSignals.Count; i++)
		{
			bool replaced = false;
			if (newSignals.TryGetValue(oldSignals[i].Name, out var value))
			{
				replaced = Replace(oldSignals[i], value, checking);
				newSignals.Remove(value.Name);
			}
			if (!replaced && !IsUsing(oldSignals[i]))
			{
				oldSeries.RemoveSignal(oldSignals[i]);
				oldSignals[i].RemoveSeries(oldSeries);
				if (!checking)
				{
					RemoveSignal(oldSignals[i]);
				}
				oldSignals.RemoveAt(i--);
				replaced = true;
			}
			else if (!replaced)
			{
				ReplaceErrorEventArgs e = new ReplaceErrorEventArgs(oldSignals[i], oldSeries, newSeries);
				OnReplaceError(e);
			}
			result &= replaced;
		}
		if (!checking)
		{
			foreach (ISignal signal in newSignals.Values)
			{
				AddSignal(signal);
			}
			newSeries.Id = oldSeries.Id;
			result &= series.Remove(oldSeries);
			series.Add(newSeries);
		}
		return result;
	}

	/// <summary>
	/// Chooses the raster of the new DAQ whose Number equals the old active raster's Number. For
	/// two CCP lists that raster must also be among the new list's rasters, and a CCP list never
	/// matches a non-CCP list. Without a match an error is raised and the new list keeps its
	/// raster; an old list without an active raster needs nothing.
	/// </summary>
	private bool SetRaster(DaqList oldDaqList, DaqList newDaqList)
	{
		if (oldDaqList.ActiveRaster == null)
		{
			return true;
		}
		for (int i = 0; i < newDaqList.Daq.Rasters.Count; i++)
		{
			if (oldDaqList.ActiveRaster.Number != newDaqList.Daq.Rasters[i].Number)
			{
				continue;
			}
			CcpDaqList oldCcpList = oldDaqList as CcpDaqList;
			CcpDaqList newCcpList = newDaqList as CcpDaqList;
			bool rasterAllowed = false;
			if (oldCcpList != null && newCcpList != null)
			{
				rasterAllowed = newCcpList.Rasters.Contains(newDaqList.Daq.Rasters[i] as CcpRaster);
			}
			else if (oldCcpList == null && newCcpList == null)
			{
				rasterAllowed = true;
			}
			if (rasterAllowed)
			{
				newDaqList.ActiveRaster = newDaqList.Daq.Rasters[i];
				return rasterAllowed;
			}
		}
		ReplaceErrorEventArgs e = new ReplaceErrorEventArgs(oldDaqList.ActiveRaster, oldDaqList, newDaqList);
		OnReplaceError(e);
		return false;
	}

	/// <summary>
	/// Moves each protocol channel that UpdateChannels recorded for the old DAQ list to the new one
	/// and drops it from the pending list. RemoveAt(i--) keeps the next entry from being skipped.
	/// </summary>
	private bool SetSignals(ProtocolDevice newDevice, DaqList oldDaqList, DaqList newDaqList, bool checking)
	{
		bool result = true;
		if (!checking)
		{
			for (int i = 0; i < protChannels.Count; i++)
			{
				if (protChannels[i].List == oldDaqList)
				{
					protChannels[i].List = newDaqList;
					protChannels.RemoveAt(i--);
				}
			}
		}
		if (!result)
		{
			ReplaceErrorEventArgs e = new ReplaceErrorEventArgs(newDaqList, newDevice);
			OnReplaceError(e);
		}
		return result;
	}

	/// <summary>
	/// Range and signal-change conditions on the old signal switch to the new one. For range
	/// conditions the bounds are read before the switch and written back after it. An
	/// ArgumentException from either setter is ignored, so the other bound and later conditions are
	/// still processed.
	/// </summary>
	private void UpdateConditions(ISignal oldSignal, ISignal newSignal)
	{
		foreach (Condition condition in conditions)
		{
			if (condition is RangeCondition)
			{
				RangeCondition rangeCondition = condition as RangeCondition;
				if (rangeCondition!.Signal == oldSignal)
				{
					Value min = rangeCondition.Min;
					Value max = rangeCondition.Max;
					rangeCondition.Signal = newSignal;
					try
					{
						rangeCondition.Min = min;
					}
					catch (ArgumentException)
					{
					}
					try
					{
						rangeCondition.Max = max;
					}
					catch (ArgumentException)
					{
					}
				}
			}
			else if (condition is SignalChangeCondition)
			{
				SignalChangeCondition signalChangeCondition = condition as SignalChangeCondition;
				if (signalChangeCondition!.Signal == oldSignal)
				{
					signalChangeCondition.Signal = newSignal;
				}
			}
		}
	}

	/// <summary>
	/// Re-points every stored channel whose Signal is the old signal, or whose indexed measurement
	/// wraps it, and records protocol channels for SetSignals. The as cast yields null when the new
	/// signal is not a Measurement.
	/// </summary>
	private void UpdateChannels(ISignal oldSignal, ISignal newSignal)
	{
		foreach (ISignal value in signals.Values)
		{
			if (!(value is AbstractChannel abstractChannel))
			{
				continue;
			}
			if (abstractChannel.Signal == oldSignal)
			{
				abstractChannel.Signal = newSignal;
				if (abstractChannel is IProtocolChannel item)
				{
					protChannels.Add(item);
				}
			}
			else if (abstractChannel.Signal is IndexedMeasurement indexedMeasurement && indexedMeasurement.Signal == oldSignal)
			{
				indexedMeasurement.Signal = newSignal as Measurement;
				if (abstractChannel is IProtocolChannel protocolChannel)
				{
					protChannels.Add(protocolChannel);
				}
			}
		}
	}

	/// <summary>
	/// Every IsUsing overload returns false once AllowDeleteAll has run. A signal is in use when
	/// its UsedBy list is not empty.
	/// </summary>
	private bool IsUsing(ISignal signal)
	{
		if (configDeletionActive)
		{
			return false;
		}
		return signal.UsedBy.Count > 0;
	}

	/// <summary>
	/// A device is in use when any of its signals is.
	/// </summary>
	private bool IsUsing(IMeasureDevice device)
	{
		if (configDeletionActive)
		{
			return false;
		}
		bool result = false;
		foreach (ISignal signal in device.Signals)
		{
			if (IsUsing(signal))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// A source is in use when a device from it is in use or when any stored interface lists it.
	/// </summary>
	private bool IsUsing(ISignalSource source)
	{
		if (configDeletionActive)
		{
			return false;
		}
		bool result = false;
		foreach (IMeasureDevice device in devices)
		{
			if (device.Source == source && IsUsing(device))
			{
				result = true;
				break;
			}
		}
		if (!result)
		{
			foreach (LoggerInterface @interface in interfaces)
			{
				if (@interface.SignalSource.Contains(source))
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// An interface is in use when a filter points to it or one of its sources is in use. For
	/// DigitalIO hardware, it is also in use when an output's Output is this interface.
	/// </summary>
	private bool IsUsing(LoggerInterface iface)
	{
		if (configDeletionActive)
		{
			return false;
		}
		bool result = false;
		foreach (IFilter item in filter)
		{
			if (item.Interface == iface)
			{
				result = true;
				break;
			}
		}
		if (!result)
		{
			foreach (ISignalSource source in iface.SignalSource)
			{
				if (IsUsing(source))
				{
					result = true;
					break;
				}
			}
		}
		if (!result && iface.HWInterface is DigitalIO)
		{
			foreach (LoggerOutput value in outputs.Values)
			{
				if (value.Output == iface)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// A series is in use when any of its signals is.
	/// </summary>
	private bool IsUsing(ISeries series)
	{
		if (configDeletionActive)
		{
			return false;
		}
		foreach (ISignal signal in series.Signals)
		{
			if (IsUsing(signal))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A trigger is in use when a group uses it or an output takes it as Input.
	/// </summary>
	private bool IsUsing(ITrigger trigger)
	{
		if (configDeletionActive)
		{
			return false;
		}
		foreach (IGroup group in groups)
		{
			if (group.Trigger == trigger)
			{
				return true;
			}
		}
		foreach (LoggerOutput value in outputs.Values)
		{
			if (value.Input == trigger)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the on and off lists of group triggers are searched; triggers used only by outputs are
	/// not.
	/// </summary>
	private bool IsUsing(Condition condition)
	{
		if (configDeletionActive)
		{
			return false;
		}
		foreach (IGroup group in groups)
		{
			if (group.Trigger != null)
			{
				ITrigger trigger = group.Trigger;
				if (trigger.OnList.Contains(condition))
				{
					return true;
				}
				if (trigger.OffList.Contains(condition))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Switches off every in-use check for the rest of this instance's life, since nothing here
	/// resets the flag. Afterwards the Remove methods delete elements that still have users, except
	/// RemoveFilter, whose checks do not depend on the flag.
	/// </summary>
	public void AllowDeleteAll()
	{
		configDeletionActive = true;
	}
}
