/*
 * Turns the signal, channel, function, condition and measurement device elements of the XML
 * configuration into model objects. ReadSignal picks a reader from the "type" attribute, and the
 * readers share the common attribute handling in ReadCarrierBase and ReadSignalCommons. Each
 * signal that is read is stored in the signals dictionary by identifier, so channels, indexed
 * measurements and conditions can resolve their "signal" references through it. Channel and
 * indexed nodes whose target signal is not known yet go to signalNodes and return null, so they
 * can be read in a later pass. Signals are also grouped by measure device and module, and
 * ReadDevices attaches only the signals already grouped at the time it runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp;
using DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals;
using DE.Velmerix.UniConf.Base.Model.SendGroups;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage {
	/// <summary>
	/// This class implements a XML storage which is used in UniConf (2.4 and newer) for the configuration and measurement files.
	/// </summary>
	public partial class XmlConfigStorage : XmlBasicStorage, IConfigStorage, IStorage {

		/// <summary>
		/// Reads a signal from a stream
		/// </summary>
		/// <param name="node">The XML representation of a signal</param>
		/// <returns>The read signal</returns>
		private ISignal ReadSignal(XmlNode node) {
			// A signal already read under this id is returned as the same instance, so a node that
			// is read again does not create a duplicate object.
			uint signal = GetUnsignedAttribute(node, "id");
			if (signals.ContainsKey(signal)) {
				return signals[signal];
			}
			// The result stays null for an unknown type and when a reader defers or rejects the
			// node; a null result is not registered.
			ISignal result = null;
			string type = GetAttribute(node, "type");
			//measurements
			if (type == "CanSignal") {
				result = ReadCanSignal(node);
			} else if (type == "PduSignal") {
				result = ReadPduSignal(node);
			} else if (type == "CcpSignal") {
				result = ReadCcpSignal(node);
			} else if (type == "J1939Signal") {
				result = ReadJ1939Signal(node);
			} else if (type == typeof(XcpVariable).Name) {
				result = ReadXcpSignal(node);
				//channels
			} else if (type == "Channel" || type == typeof(CcpChannel).Name
				|| type == typeof(XcpChannel).Name || type == typeof(DiagnoseChannel).Name) {
				// Both channel branches share one reader, which checks the type string again to
				// choose the concrete channel class.
				result = ReadChannelSignal(node);
			} else if (type == "EChannel" || type == typeof(XcpEvChannel).Name) {
				result = ReadChannelSignal(node);
			} else if (type == "VirtualSignal") {
				result = ReadVirtualSignal(node);
			} else if (type == typeof(SystemSignal).Name) {
				// SystemSignal is passed to a reader that takes a CanSignal, so it gets the full
				// CAN attribute set, including the multiplexer fields.
				result = new SystemSignal();
				ReadSignalBase(node, result as SystemSignal);
			} else if (type == typeof(ConstantSignal).Name) {
				result = ReadConstantSignal(node);
			} else if (type == typeof(IndexedMeasurement).Name) {
				result = ReadIndexedSignal(node);
			} else if (type == typeof(DiagnoseSignal).Name) {
				result = new DiagnoseSignal();
				// ReadCarrierBase first sets ByteOrder from the numeric "byteOrder" attribute, and
				// the next line overrides it: isMotorola true gives MsbFirst, otherwise LsbFirst.
				ReadCarrierBase(node, result as CarrierSignal);
				var diagnose = (DiagnoseSignal)result;
				diagnose.ByteOrder = GetBooleanAttribute(node, "isMotorola") ? ByteOrder.MsbFirst : ByteOrder.LsbFirst;
			}
			if (result != null) {
				// The signal is stored under its own Identifier, which is the key that later
				// "signal" attributes look up.
				signals.Add(result.Identifier, result);
			}
			return result;
		}

		private ISignal ReadIndexedSignal(XmlNode node) {
			IndexedMeasurement result = null;
			// The parent id is read as signed and cast to uint for the lookup, so a value such as
			// -1 becomes 4294967295 and will normally not match.
			int signal = GetSignedAttribute(node, "signal");
			if (!signals.ContainsKey((uint)signal)) {
				// signal may not be defined yet
				// add node to list to process again later when all nodes of type Signal are read
				signalNodes.Add(node);
				return result;
			}
			// The parent must already be registered. The as-cast gives null when the registered
			// signal is not a Measurement.
			var parent = signals[(uint)signal] as Measurement;
			int index = GetSignedAttribute(node, "index");
			result = new IndexedMeasurement(parent, index);
			// ReadMeasurementBase puts measurements into the module groups, but it skips an
			// IndexedMeasurement, so the element is not listed beside its parent.
			ReadMeasurementBase(node, result);
			return result;
		}

		private ISignal ReadVirtualSignal(XmlNode node) {
			VirtualSignal result = null;
			// Only a node whose single child is a "Signal" expression gives a VirtualSignal. Any
			// other shape returns null and is not registered.
			if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Name == "Signal") {
				result = new VirtualSignal();
				result.Definition = ReadArithExpression(node.ChildNodes[0]);
				ReadSignalCommons(result, node);
			}
			return result;
		}

		private ISignal ReadChannelSignal(XmlNode node) {
			AbstractChannel result = null;
			// A channel needs the signal it wraps. If that signal is unknown, the node is queued
			// in signalNodes and null is returned for now.
			uint signal = GetUnsignedAttribute(node, "signal");
			if (signals.ContainsKey(signal)) {
				string type = GetAttribute(node, "type");
				// CcpChannel
				if (type == typeof(CcpChannel).Name) {
					result = ReadCcpChannelSignal(node, signal);
					// XcpChannel
				} else if (type == typeof(XcpChannel).Name) {
					result = ReadXcpChannelSignal(node, signal, false) as AbstractChannel;
					// XcpEvChannel
				} else if (type == typeof(XcpEvChannel).Name) {
					result = ReadXcpChannelSignal(node, signal, true) as AbstractChannel;
					// DiagnoseChannel
				} else if (type == typeof(DiagnoseChannel).Name) {
					result = new DiagnoseChannel();
					ReadChannelBase(node, result, signal);
					((DiagnoseChannel)result).RequestRaster = GetAttribute(node, "requestRaster", 0u);
					// Channel
				} else {
					// Any type not matched above gives a plain Channel, except "EChannel", which
					// gives an EvChannel.
					result = type != "EChannel" ? (AbstractChannel)new Channel() : new EvChannel();
					ReadChannelBase(node, result, signal);
				}
			} else {
				signalNodes.Add(node);
			}
			return result;
		}

		private void ReadChannelBase(XmlNode node, AbstractChannel result, uint signal) {
			// Callers check first that the signal key exists, so this indexer lookup relies on
			// that check.
			result.Signal = signals[signal];
			ReadSignalCommons(result, node);
			// Error cycles, error and initial values, and rate are read only when the object is a
			// Channel. Other AbstractChannel kinds get just the common part.
			if (result is Channel) {
				var channel = result as Channel;
				channel.ErrorCycles = GetUnsignedAttribute(node, "errorCycles");
				// An error value is created only when the attribute exists, so ErrorValue keeps
				// whatever it held before when the attribute is absent.
				if (node.Attributes.GetNamedItem("errorValue") != null) {
					channel.ErrorValue = new Value(result.ValueType);
					channel.ErrorValue.CurrentValue = GetValue(node, "errorValue", result.ValueType.BaseType);
				}
				channel.InitialValue = new Value(result.ValueType);
				// The initial value object is always created. If parsing "initValue" throws
				// ArgumentException, it keeps its default current value and reading goes on.
				try {
					channel.InitialValue.CurrentValue = GetValue(node, "initValue", result.ValueType.BaseType);
				} catch (ArgumentException) { }
				channel.Rate = GetUnsignedAttribute(node, "rate");
			}
		}

		private IXcpChannel ReadXcpChannelSignal(XmlNode node, uint signal, bool isEvch) {
			// The flag picks the event-driven or the plain XCP channel class, and both share the
			// rest of the reading.
			IXcpChannel result = isEvch ? (IXcpChannel)new XcpEvChannel() : new XcpChannel();
			ReadProtocolChannelBase(node, result, signal);
			uint id = GetUnsignedAttribute(node, "daqList");
			// The DAQ list and raster ids are only recorded here, keyed by the channel object.
			// They are not resolved in this method.
			xcpChannelToDaqListId.Add(result, id);
			if (node.Attributes.GetNamedItem("raster") != null) {
				id = GetUnsignedAttribute(node, "raster");
				xcpChannelToRasterId.Add(result, id);
			}
			return result;
		}

		private void ReadProtocolChannelBase(XmlNode node, IProtocolChannel result, uint signal) {
			this.ReadChannelBase(node, result as AbstractChannel, signal);
		}

		private CcpChannel ReadCcpChannelSignal(XmlNode node, uint signal) {
			var result = new CcpChannel();
			ReadProtocolChannelBase(node, result, signal);
			// A CCP channel keeps its own "id" as Identifier, which overwrites whatever the common
			// reading set.
			result.Identifier = GetUnsignedAttribute(node, "id");
			idToCcpChannel.Add(result.Identifier, result);
			uint id = GetUnsignedAttribute(node, "daqList");
			// A non-zero daqList ties the channel to a DAQ list. Zero means it is polled, so a
			// raster is taken from the measure device and raster numbers instead.
			if (id != 0) {
				ccpChannelToDaqListId.Add(result.Identifier, id);
			} else {
				var measureDevice = GetUnsignedAttribute(node, "measureDevice");
				var raster = GetUnsignedAttribute(node, "raster");
				ccpChannelToRaster.Add(result.Identifier, this.GetCcpRaster(measureDevice, raster));
			}
			return result;
		}

		private ISignal ReadCanSignal(XmlNode node) {
			var result = new CanSignal();
			ReadSignalBase(node, result);
			return result;
		}

		private ISignal ReadConstantSignal(XmlNode node) {
			var result = new ConstantSignal();
			ReadSignalBase(node, result);
			// the signal type gave the constant its value type
			if (result.Value != null) {
				// The value is read only when the base reading produced a Value object, and it is
				// parsed with that value's own base type.
				result.Value.CurrentValue = GetValue(node, "value", result.Value.ValueType.BaseType);
			}
			return result;
		}

		private ISignal ReadPduSignal(XmlNode node) {
			var result = new PduSignal();
			ReadSignalBase(node, result);
			// Child nodes of MpxRanges become (rmin, rmax) pairs in MultiplexorRanges. If the
			// sub-node is missing, the list is left as it was.
			result.ArraySize = GetAttribute(node, "arraySize", 0);
			var mpx = GetSubNode(node, "MpxRanges");
			if (mpx != null) {
				this.ReadMultiplexorRanges(mpx, result.MultiplexorRanges);
			}
			return result;
		}

		private void ReadMultiplexorRanges(XmlNode node, IList<Tuple<long, long>> ranges) {
			foreach (XmlNode range in node.ChildNodes) {
				// Every child node becomes one range, and a missing bound is read as 0. For
				// example, rmin="2" with no rmax gives (2, 0).
				ranges.Add(new Tuple<long, long>(GetAttribute(range, "rmin", 0), GetAttribute(range, "rmax", 0)));
			}
		}

		private void ReadCarrierBase(XmlNode node, CarrierSignal signalBase) {
			// The numeric attribute is cast straight to the enum, so its number must match a
			// ByteOrder member.
			signalBase.ByteOrder = (ByteOrder)GetUnsignedAttribute(node, "byteOrder");
			signalBase.DataOffset = GetUnsignedAttribute(node, "dataOffset");
			signalBase.Unit = GetAttribute(node, "unit");
			signalBase.Format = GetAttribute(node, "format");
			ReadSignalCommons(signalBase, node);
			// If a child name appears more than once, the last one wins. Unknown children are
			// ignored.
			foreach (XmlNode child in node.ChildNodes) {
				if (child.Name == "Function") {
					signalBase.Function = ReadFunction(child);
				} else if (child.Name == "SignalType") {
					signalBase.SignalType = ReadSignalType(child);
				} else if (child.Name == "VelmerixValueType") {
					signalBase.ValueType = ReadValueType(child);
				}
			}

			var measureDevice = GetUnsignedAttribute(node, "measureDevice");
			// A measureDevice of 0 means the signal has no device. Otherwise the signal is grouped
			// under that id for ReadDevices, and the group is created on first use.
			if (measureDevice > 0) {
				if (!this.deviceSignals.ContainsKey(measureDevice)) {
					this.deviceSignals[measureDevice] = new Collection<ISignal>();
				}
				this.deviceSignals[measureDevice].Add(signalBase);
			}
		}

		private void ReadSignalBase(XmlNode node, CanSignal signalBase) {
			ReadCarrierBase(node, signalBase);
			signalBase.IsMotorola = GetBooleanAttribute(node, "isMotorola");
			signalBase.MultiplexerValue = GetUnsignedAttribute(node, "muxValue");
			// When "multiplexed" is absent, the default comes from muxValue. For example,
			// muxValue="3" gives true and 0 gives false.
			signalBase.IsMultiplexed = GetAttribute(node, "multiplexed", signalBase.MultiplexerValue != 0);
			signalBase.IsMultiplexor = GetBooleanAttribute(node, "multiplexor");
		}

		private IFunction ReadFunction(XmlNode node) {
			// An unknown function type returns null, and then the signal's Function is set to
			// null.
			IFunction result = null;
			string type = GetAttribute(node, "type");
			if (type == typeof(FactorOffset).Name) {
				result = ReadFactorOffset(node);
			} else if (type == typeof(CommonFunction).Name) {
				result = ReadCommonFunction(node);
			} else if (type == typeof(DE.Velmerix.UniConf.Base.Model.Functions.Table).Name) {
				result = ReadTable(node);
			} else if (type == typeof(TableRange).Name) {
				result = ReadTableRange(node);
			}
			return result;
		}

		private IFunction ReadCommonFunction(XmlNode node) {
			var result = new DE.Velmerix.UniConf.Base.Model.Functions.CommonFunction();
			// Only the first FunctionTree child is used, because the loop stops there.
			foreach (XmlNode child in node.ChildNodes) {
				if (child.Name == "FunctionTree") {
					result.FunctionTree = ReadArithExpression(child);
					break;
				}
			}
			return result;
		}

		private void ReadConditions(XmlNodeList conditionList, RecordingConfiguration config) {
			foreach (XmlNode node in conditionList) {
				if (node.Name == "Condition") {
					Condition condition = ReadCondition(node);
					if (condition != null) {
						config.AddCondition(condition);
						// A condition is registered by the Id that ReadCondition set, which lets
						// other parts look it up after the list has been read.
						conditions.Add(condition.Id, condition);
					}
				}
			}
		}
		
		private Condition ReadCondition(XmlNode node) {
			Condition result = null;
			string type = GetAttribute(node, "type");
			if (type == typeof(FilterCondition).Name) {
				result = ReadFilterCondition(node);
			} else if (type == typeof(CycleCondition).Name) {
				result = ReadCycleCondition(node);
			} else if (type == typeof(RangeCondition).Name) {
				result = ReadRangeCondition(node);
			} else if (type == typeof(DiagnosisCondition).Name) {
				result = ReadDiagnosisCondition(node);
			} else if (type == typeof(SignalChangeCondition).Name) {
				result = ReadSignalChangeCondition(node);
			} else if (type == typeof(AsymetricChangeCondition).Name) {
				result = ReadAsymetricChangeCondition(node);
			} else if (type == typeof(DirectedChangeCondition).Name) {
				result = ReadDirectedChangeCondition(node);
			}
			// The common attributes are applied only when a reader produced a result. A malformed
			// CycleCondition returns null and is skipped here and by ReadConditions.
			if (result != null) {
				result.AutoClear = GetBooleanAttribute(node, "clear");
				result.Edge = GetBooleanAttribute(node, "edge");
				result.FollowUpTime = GetUnsignedAttribute(node, "followupTime");
				result.Id = GetUnsignedAttribute(node, "id");
				result.InitialValue = GetBooleanAttribute(node, "initValue");
				result.LogicInverted = GetBooleanAttribute(node, "inverted");
				result.Name = GetAttribute(node, "name");
			}
			return result;
		}

		private Condition ReadDirectedChangeCondition(XmlNode node) {
			var result = new DirectedChangeCondition();
			ReadSignalConditionBase(node, result);
			result.DescendingDirection = GetBooleanAttribute(node, "descending");
			return result;
		}

		private Condition ReadAsymetricChangeCondition(XmlNode node) {
			var result = new AsymetricChangeCondition();
			ReadSignalConditionBase(node, result);
			// The opposite delta comes from "min" and the main delta from "max" (in
			// ReadSignalConditionBase), each parsed with its own value type.
			result.DeltaOpposite.CurrentValue = GetValue(node, "min", result.DeltaOpposite.ValueType.BaseType);
			return result;
		}

		private Condition ReadSignalChangeCondition(XmlNode node) {
			var result = new SignalChangeCondition();
			this.ReadSignalConditionBase(node, result);
			return result;
		}

		private void ReadSignalConditionBase(XmlNode node, SignalChangeCondition result) {
			ReadSignalCondition(node, result);
			result.InnerSphere = GetBooleanAttribute(node, "inner");
			// Delta is parsed only when the signal was resolved. Otherwise it keeps the value it
			// had at construction.
			if (result.Signal != null) {
				result.Delta.CurrentValue = GetValue(node, "max", result.Delta.ValueType.BaseType);
			}
		}

		private Condition ReadDiagnosisCondition(XmlNode node) {
			var result = new DiagnosisCondition();
			result.AllTroubleCodes = GetBooleanAttribute(node, "allCodes");
			result.Negative = GetBooleanAttribute(node, "negative");
			foreach (XmlNode child in node.ChildNodes) {
				if (child.Name == "CodeList") {
					ReadTroubleCodes(child, result.TroubleCodes);
				} else if (child.Name == "FilterList") {
					// DiagnosisCondition is passed where a FilterCondition is expected, so it
					// shares the filter list handling.
					ReadFilterReferences(child, result);
				}
			}
			return result;
		}

		private Condition ReadCycleCondition(XmlNode node) {
			var result = new CycleCondition();
			// The node must have exactly one child, "Channels". Channel ids that are unknown or
			// not a Channel are skipped without error.
			if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Name == "Channels") {
				foreach (XmlNode channelNode in node.ChildNodes[0].ChildNodes) {
					if (channelNode.Name == "Channel") {
						uint id = GetUnsignedAttribute(channelNode, "id");
						if (signals.ContainsKey(id) && signals[id] is Channel) {
							result.AddChannel(signals[id] as Channel);
						}
					}
				}
			} else {
				result = null;
			}
			return result;
		}

		private Condition ReadRangeCondition(XmlNode node) {
			var result = new RangeCondition();
			ReadSignalCondition(node, result);
			// Min and Max are created with the signal's value type only when the signal resolved,
			// so an unresolved RangeCondition keeps its constructed bounds.
			if (result.Signal != null) {
				result.Max = new Value(result.Signal.ValueType);
				result.Max.CurrentValue = GetValue(node, "max", result.Signal.ValueType.BaseType);
				result.Min = new Value(result.Signal.ValueType);
				result.Min.CurrentValue = GetValue(node, "min", result.Signal.ValueType.BaseType);
			}
			return result;
		}

		private void ReadSignalCondition(XmlNode node, AbstractSignalCondition result) {
			result.LeadTime = GetUnsignedAttribute(node, "leadTime");
			uint signal = GetUnsignedAttribute(node, "signal");
			// Unlike channels, a condition whose signal is unknown is not deferred. Its Signal
			// just stays unset.
			if (signals.ContainsKey(signal)) {
				result.Signal = signals[signal];
			}
		}

		private Condition ReadFilterCondition(XmlNode node) {
			var result = new FilterCondition();
			foreach (XmlNode child in node.ChildNodes) {
				if (child.Name == "FilterList") {
					ReadFilterReferences(child, result);
				}
			}
			return result;
		}

		private void ReadFilterReferences(XmlNode node, FilterCondition condition) {
			foreach (XmlNode child in node.ChildNodes) {
				uint filterId = GetUnsignedAttribute(child, "id");
				// Filter ids that are not in the filter dictionary are dropped without notice.
				if (filter.ContainsKey(filterId)) {
					condition.AddFilter(filter[filterId]);
				}
			}
		}

		private ISignal ReadCcpSignal(XmlNode node) {
			var result = new CcpVariable();
			// If an ArgumentException comes from the base reading, the variable is dropped and
			// null is returned, so it is not registered.
			try {
				ReadMeasurementBase(node, result);
			} catch (ArgumentException) {
				result = null;
			}
			if (result != null) {
				result.Address = GetUnsignedAttribute(node, "address");
				result.AddressExtension = GetUnsignedAttribute(node, "addressExtension");
				result.ElementSize = (byte)GetUnsignedAttribute(node, "elemSize");
				// An absent or zero elemSize is worked out from the data size in bits, rounded up
				// to whole bytes. For example, 12 bits gives (12+7)/8 = 2, and 8 bits gives 1.
				if (result.ElementSize == 0) {
					result.ElementSize = (byte)((result.SignalType.DataSize + 7) / 8);
				}
			}
			return result;
		}
		
		private void ReadMeasurementBase(XmlNode node, Measurement result) {
			ReadCarrierBase(node, result);
			result.ArraySize = GetUnsignedAttribute(node, "arraySize");
			// An absent or zero arraySize is taken as a single element.
			if (result.ArraySize == 0) {
				result.ArraySize = 1;
			}
			// ElementSize is set only when the attribute exists, so the constructed value stays
			// otherwise.
			if (node.Attributes["elemSize"] != null) {
				result.ElementSize = (byte)GetUnsignedAttribute(node, "elemSize");
			}
			bool isMotorola = GetBooleanAttribute(node, "isMotorola");
			// This overrides the ByteOrder that ReadCarrierBase set from "byteOrder", so for
			// measurements the isMotorola flag decides.
			result.ByteOrder = isMotorola ? ByteOrder.MsbFirst : ByteOrder.LsbFirst;

			// moduleId is a field, and each measurement overwrites it with its own module. The
			// module dictionary is created lazily on first use.
			moduleId = GetUnsignedAttribute(node, "module");
			if (this.moduleSignals == null) {
				this.moduleSignals = new Dictionary<uint, Collection<ISignal>>();
			}

			if (!this.moduleSignals.ContainsKey(moduleId)) {
				this.moduleSignals.Add(moduleId, new Collection<ISignal>());
			}

			// A bucket for the module is always created, but an indexed measurement is not added
			// to it.
			if (!(result is IndexedMeasurement)) {
				this.moduleSignals[moduleId].Add(result);
			}
		}

		private ISignal ReadJ1939Signal(XmlNode node) {
			var result = new Model.Protocols.J1939.Parameter();
			try {
				ReadSignalBase(node, result);
			} catch (ArgumentException) {
				result = null;
			}
			if (result != null) {
				// The initial value is parsed in the form that matches the signal's base type. Any
				// other base type leaves InitialValue unchanged.
				switch (result.SignalType.BaseType) {
					case SignalBaseType.Float:
					case SignalBaseType.Double:
						result.InitialValue = GetFloatingAttribute(node, "initValue");
						break;
					case SignalBaseType.Signed:
						result.InitialValue = GetSignedAttribute(node, "initValue");
						break;
					case SignalBaseType.Unsigned:
						result.InitialValue = GetUnsignedAttribute(node, "initValue");
						break;
				}
				result.Spn = GetUnsignedAttribute(node, "spn");
			}
			return result;
		}

		private IMeasureDevice ReadDevices(XmlNode node) {
			IMeasureDevice result = null;
			// The device id is read before the type dispatch because the CCP, XCP and OBD2 readers
			// need it as a parameter.
			uint id = GetUnsignedAttribute(node, "id");
			string type = GetAttribute(node, "type");
			if (type == "CcpDevice") {
				result = ReadCcpDevice(node, id);
			} else if (type == "J1939Device") {
				result = ReadJ1939Device(node);
			} else if (type == "CanDevice") {
				result = ReadCanDevice(node);
			} else if (type == typeof(SystemDevice).Name) {
				result = ReadSystemDevice(node);
			} else if (type == typeof(XcpDevice).Name) {
				result = ReadXcpDevice(node, id);
			} else if (type == typeof(Obd2DiagDevice).Name) {
				result = ReadObd2DiagDevice(node, id);
			} else if (type == "PduDeviceCan") {
				result = new PduDeviceCan();
			} else if (type == "PduDeviceEth") {
				result = new PduDeviceEthernet();
			} else {
				// An unknown type is only logged. The method then returns null and nothing else is
				// set.
				LLog.Error($"ReadDevices: Unknown device type '{type ?? "--"}'.");
			}
			if (result != null) {
				result.Id = id;
				result.Name = GetAttribute(node, "name");
				result.Comment = GetAttribute(node, "comment");
				uint sourceId = GetUnsignedAttribute(node, "source");
				// When the source is known, the link goes both ways: the device points to its
				// source, and the source lists the device.
				if (sources.ContainsKey(sourceId)) {
					result.Source = sources[sourceId];
					result.Source.Devices.Add(result);
				}
				foreach (XmlNode child in node.ChildNodes) {
					if (child.Name == "InterfaceList") {
						ReadInterfaces(child.ChildNodes, result);
					}
				}
				// The CAN interface conversion for CCP runs only after interfaces are read and
				// only if at least one exists.
				if (result is CcpDevice && result.Interfaces.Count > 0) {
					CanInterfaceToCcp(result as CcpDevice);
				}
				if (deviceSignals.ContainsKey(result.Id)) {
					// Signals grouped under this device id by ReadCarrierBase get it as
					// MeasureDevice. Indexed measurements get the back reference but are not added
					// to the device's signal list.
					foreach (ISignal signal in deviceSignals[result.Id]) {
						if (!(signal is IndexedMeasurement)) {
							result.AddSignal(signal);
						}
						signal.MeasureDevice = result;
					}
				}
			}
			return result;
		}
	}
}
