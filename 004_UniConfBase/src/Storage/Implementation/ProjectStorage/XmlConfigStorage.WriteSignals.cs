/*
 * Turns a configuration's signals, measurements and measure devices into XML elements. The ISignal
 * entry point creates a "Signal" element, dispatches on runtime type to overloads that write a
 * "type" attribute and type-specific data, then adds the attributes all signals share. Carrier
 * signals and measurements both end in WriteSignalBase, which appends Function, SignalType and
 * value-type children. Devices follow the same pattern under a "DeviceList", each also writing an
 * interface list and a list of signal identifiers. Writing an EvChannel or an IndexedMeasurement
 * raises the minimum file version through SetMinFileVersion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Linq;

using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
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


using SysXml = System.Xml;


namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
  public partial class XmlConfigStorage : XmlBasicStorage, IConfigStorage
  {
    #region Signals

    /// <summary>
    /// The element is appended to root before any attributes are added. The is-checks run in order
    /// and the first match wins, so a type matching several branches is handled by the earliest
    /// one. A signal matching none gets no "type" attribute.
    /// </summary>
    private void WriteSignal(XmlNode root, ISignal signal)
    {
      XmlNode node = root.OwnerDocument.CreateElement("Signal");
      root.AppendChild(node);
      if (signal is CanSignal)
      {
        WriteSignal(node, signal as CanSignal);
      }
      else if (signal is DiagnoseSignal)
      {
        WriteSignal(node, signal as DiagnoseSignal);
      }
      else if (signal is Measurement)
      {
        WriteSignal(node, signal as Measurement);
      }
      else if (signal is AbstractChannel)
      {
        WriteSignal(node, signal as AbstractChannel);
      }
      else if (signal is VirtualSignal)
      {
        WriteSignal(node, signal as VirtualSignal);
      }
      // Shared attributes are written after the type-specific ones. "measureDevice" stores only
      // the device's Id and is omitted when no device is assigned.
      AddAttribute(node, "comment", signal.Comment);
      AddAttribute(node, "id", signal.Identifier);
      if (signal.MeasureDevice != null)
      {
        AddAttribute(node, "measureDevice", signal.MeasureDevice.Id);
      }
      AddAttribute(node, "name", signal.Name);
      AddAttribute(node, "sourceDescriptor", signal.SourceDescriptor);
    }

    /// <summary>
    /// Only the choice of "type" and its extra data differ per branch. Every branch, including
    /// J1939 parameters and constants, falls through to WriteSignalBase and the three multiplexing
    /// attributes at the end.
    /// </summary>
    private void WriteSignal(XmlNode node, CanSignal signal)
    {
      if (signal is Model.Protocols.J1939.Parameter)
      {
        WriteSignal(node, signal as Model.Protocols.J1939.Parameter);
      }
      else if (signal is SystemSignal)
      {
        AddAttribute(node, "type", signal.GetType().Name);
      }
      else if (signal is ConstantSignal)
      {
        var constSig = signal as ConstantSignal;
        AddAttribute(node, "type", signal.GetType().Name);
        SetValue(node, "value", constSig.Value);
      }
      else if (signal is PduSignal)
      {
        var pduSig = signal as PduSignal;
        AddAttribute(node, "type", "PduSignal");
        // A single-element signal leaves out "arraySize", so readers must treat a missing value as
        // one element.
        if (pduSig.ArraySize > 1)
        {
          AddAttribute(node, "arraySize", pduSig.ArraySize);
        }
        // The "MpxRanges" child is created only when at least one multiplexor range exists; an
        // empty list writes nothing.
        if (pduSig.MultiplexorRanges.Count > 0)
        {
          var mpxNode = CreateSubNode(node, "MpxRanges");
          WriteMultiplexorRanges(mpxNode, pduSig.MultiplexorRanges);
        }
      }
      else
      {
        AddAttribute(node, "type", "CanSignal");
      }
      WriteSignalBase(node, signal);
      AddAttribute(node, "multiplexed", signal.IsMultiplexed);
      AddAttribute(node, "muxValue", signal.MultiplexerValue);
      AddAttribute(node, "multiplexor", signal.IsMultiplexor);
    }

    private void WriteSignal(XmlNode node, DiagnoseSignal signal)
    {
      AddAttribute(node, "type", signal.GetType().Name);
      WriteSignalBase(node, signal);
    }

    /// <summary>
    /// The Function child is written only when a function is set. The value type is written only
    /// inside the SignalType check, so both children appear together or not at all.
    /// </summary>
    private void WriteSignalBase(XmlNode node, CarrierSignal signal)
    {
      if (signal.Function != null)
      {
        WriteFunction(node, signal.Function);
      }
      if (signal.SignalType != null)
      {
        WriteSignalType(node, signal.SignalType);
        WriteValueType(node, signal.ValueType);
      }
      AddAttribute(node, "dataOffset", signal.DataOffset);
      // Only MsbFirst yields true; any other byte order is stored as false.
      AddAttribute(node, "isMotorola", signal.ByteOrder == Model.Protocols.ByteOrder.MsbFirst);
      AddAttribute(node, "unit", signal.Unit);
      AddAttribute(node, "format", signal.Format);
    }

    /// <summary>
    /// The element is named after the runtime class of valueType. Min and max are cast to the
    /// numeric type matching BaseType, so each range goes through the overload for that type. Any
    /// other base type writes only the "type" attribute.
    /// </summary>
    private void WriteValueType(XmlNode root, VelmerixValueType valueType)
    {
      XmlNode node = root.OwnerDocument.CreateElement(valueType.GetType().Name);
      root.AppendChild(node);
      AddAttribute(node, "type", valueType.BaseType.ToString());
      switch (valueType.BaseType)
      {
        case BaseType.Unsigned:
          AddAttribute(node, "max", (ulong)valueType.Max);
          AddAttribute(node, "min", (ulong)valueType.Min);
          break;
        case BaseType.Integer:
          AddAttribute(node, "max", (long)valueType.Max);
          AddAttribute(node, "min", (long)valueType.Min);
          break;
        case BaseType.Decimal:
          AddAttribute(node, "max", (double)valueType.Max);
          AddAttribute(node, "min", (double)valueType.Min);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// The element name always comes from typeof(SignalType), not the runtime class. Unlike
    /// WriteValueType, "dataType" stores the enum's numeric value rather than its name.
    /// </summary>
    private void WriteSignalType(XmlNode root, SignalType type)
    {
      XmlNode node = root.OwnerDocument.CreateElement(typeof(SignalType).Name);
      root.AppendChild(node);
      AddAttribute(node, "dataType", (uint)type.BaseType);
      AddAttribute(node, "dataSize", type.DataSize);
      AddAttribute(node, "max", type.GetMax());
      AddAttribute(node, "min", type.GetMin());
    }

    /// <summary>
    /// The Function element is appended before dispatch. Each overload adds its own "type"
    /// attribute, so a function matching no branch leaves an empty element.
    /// </summary>
    private void WriteFunction(XmlNode root, IFunction function)
    {
      XmlNode node = root.OwnerDocument.CreateElement("Function");
      root.AppendChild(node);
      function.GetType();
      if (function is FactorOffset)
      {
        WriteFunction(node, function as FactorOffset);
      }
      else if (function is CommonFunction)
      {
        WriteFunction(node, function as CommonFunction);
      }
      else if (function is Table)
      {
        WriteFunction(node, function as Table);
      }
      else if (function is TableRange)
      {
        WriteFunction(node, function as TableRange);
      }
    }

    private void WriteFunction(XmlNode node, FactorOffset function)
    {
      AddAttribute(node, "type", typeof(FactorOffset).Name);
      AddAttribute(node, "factor", function.Factor);
      AddAttribute(node, "offset", function.Offset);
    }

    /// <summary>
    /// The "type" attribute goes on the Function element itself, while the expression tree is
    /// written under a separate "FunctionTree" child.
    /// </summary>
    private void WriteFunction(XmlNode root, CommonFunction function)
    {
      AddAttribute(root, "type", typeof(CommonFunction).Name);
      XmlNode node = root.OwnerDocument.CreateElement("FunctionTree");
      root.AppendChild(node);
      WriteArithExpression(node, function.FunctionTree);
    }

    /// <summary>
    /// Each index yields one Entry with Input and Output children, so an Input count of 3 gives
    /// three Entry elements. The loop is bounded by Input.Count and indexes Output with the same i,
    /// so Output needs at least as many items as Input.
    /// </summary>
    private void WriteFunction(XmlNode root, Table table)
    {
      AddAttribute(root, "type", typeof(Table).Name);
      AddAttribute(root, "interpolated", table.Interpolated);
      AddAttribute(root, "verbal", table.Verbal);
      XmlNode node = root.OwnerDocument.CreateElement("Table");
      root.AppendChild(node);
      uint i = 0;
      for (int count = table.Input.Count; i < count; i++)
      {
        XmlNode xmlNode = root.OwnerDocument.CreateElement("Entry");
        node.AppendChild(xmlNode);
        XmlNode xmlNode2 = root.OwnerDocument.CreateElement("Input");
        AddAttribute(xmlNode2, "value", table.Input[(int)i]);
        xmlNode.AppendChild(xmlNode2);
        XmlNode xmlNode3 = root.OwnerDocument.CreateElement("Output");
        // Verbal decides how each output item is read: as text for verbal tables, otherwise as a
        // double.
        if (table.Verbal)
        {
          AddAttribute(xmlNode3, "value", (string)table.Output[(int)i]);
        }
        else
        {
          AddAttribute(xmlNode3, "value", (double)table.Output[(int)i]);
        }
        xmlNode.AppendChild(xmlNode3);
      }
    }

    /// <summary>
    /// Each range becomes one Entry holding Lower, Upper and Output children, each with its value
    /// in a "value" attribute. An empty range list writes an empty TableRange element.
    /// </summary>
    private void WriteFunction(XmlNode root, TableRange range)
    {
      AddAttribute(root, "type", typeof(TableRange).Name);
      XmlNode node = root.OwnerDocument.CreateElement("TableRange");
      root.AppendChild(node);
      uint i = 0;
      for (int count = range.Ranges.Count; i < count; i++)
      {
        XmlNode xmlNode = root.OwnerDocument.CreateElement("Entry");
        node.AppendChild(xmlNode);
        XmlNode xmlNode2 = root.OwnerDocument.CreateElement("Lower");
        AddAttribute(xmlNode2, "value", range.Ranges[(int)i].Lower);
        xmlNode.AppendChild(xmlNode2);
        xmlNode2 = root.OwnerDocument.CreateElement("Upper");
        AddAttribute(xmlNode2, "value", range.Ranges[(int)i].Upper);
        xmlNode.AppendChild(xmlNode2);
        XmlNode xmlNode3 = root.OwnerDocument.CreateElement("Output");
        AddAttribute(xmlNode3, "value", range.Ranges[(int)i].Output);
        xmlNode.AppendChild(xmlNode3);
      }
    }

    /// <summary>
    /// One Range child is written per tuple, with Item1 as "rmin" and Item2 as "rmax". For example,
    /// (0, 3) becomes rmin="0" rmax="3".
    /// </summary>
    private void WriteMultiplexorRanges(XmlNode node, IList<Tuple<long, long>> ranges)
    {
      foreach (var r in ranges)
      {
        var rangeNode = CreateSubNode(node, "Range");
        AddAttribute(rangeNode, "rmin", r.Item1);
        AddAttribute(rangeNode, "rmax", r.Item2);
      }
    }
    #endregion //Signals

    #region Measurements

    /// <summary>
    /// Uses the fixed type name "CcpSignal" rather than the class name. The element size is cast to
    /// uint before writing.
    /// </summary>
    private static void WriteSignal(XmlNode node, CcpVariable signal)
    {
      AddAttribute(node, "type", "CcpSignal");
      AddAttribute(node, "address", signal.Address);
      AddAttribute(node, "addressExtension", signal.AddressExtension);
      AddAttribute(node, "elemSize", (uint)signal.ElementSize);
    }

    private static void WriteSignal(System.Xml.XmlNode node, Model.Protocols.J1939.Parameter signal)
    {
      AddAttribute(node, "type", "J1939Signal");
      // "initValue" is omitted when no initial value is set; otherwise its ToString text is
      // stored.
      if (signal.InitialValue != null)
      {
        AddAttribute(node, "initValue", signal.InitialValue.ToString());
      }
      AddAttribute(node, "spn", signal.Spn);
    }

    /// <summary>
    /// The "type" comes from the protocol channel branch, then the diagnose channel branch, and
    /// otherwise is "EChannel" for an EvChannel or "Channel" for anything else.
    /// </summary>
    private void WriteSignal(XmlNode node, AbstractChannel signal)
    {
      var protoChannel = signal as Base.Model.Protocols.Asam.IProtocolChannel;
      if (protoChannel != null)
      {
        WriteSignal(node, protoChannel);
      }
      else
      {
        var diagChannel = signal as DiagnoseChannel;
        if (diagChannel != null)
        {
          WriteSignal(node, diagChannel);
        }
        else
        {
          AddAttribute(node, "type", (signal is EvChannel) ? "EChannel" : "Channel");
        }
      }

      var channel = signal as Channel;
      if (channel != null)
      {
        AddAttribute(node, "errorCycles", channel.ErrorCycles);
        // The error and initial values are written only when their CurrentValue is set, so unset
        // values leave the attributes out.
        if (channel.ErrorValue.CurrentValue != null)
        {
          SetValue(node, "errorValue", channel.ErrorValue);
        }
        if (channel.InitialValue.CurrentValue != null)
        {
          SetValue(node, "initValue", channel.InitialValue);
        }
        AddAttribute(node, "rate", channel.Rate);
      }
      else if (signal is EvChannel)
      {
        // This is reached only for an EvChannel that is not a Channel, and it raises the file
        // version required to read the output.
        SetMinFileVersion(848);
      }

      if (signal.Signal != null)
      {
        // The source signal is stored by Identifier only and is skipped when absent.
        AddAttribute(node, "signal", signal.Signal.Identifier);
      }
    }

    private void WriteSignal(XmlNode node, VirtualSignal signal)
    {
      // The expression is nested one level deeper, under a "Signal" child of this element.
      AddAttribute(node, "type", "VirtualSignal");
      // the reader expects the expression inside a single Signal element
      WriteArithExpression(CreateSubNode(node, "Signal"), signal.Definition);
    }

    private void WriteSignal(XmlNode node, XcpVariable signal)
    {
      AddAttribute(node, "type", signal.GetType().Name);
      AddAttribute(node, "address", signal.Address);
      AddAttribute(node, "addressExtension", signal.AddressExtension);
      // The bit offset is stored under the "dataOffset" attribute name.
      AddAttribute(node, "dataOffset", (uint)signal.BitOffset);
      AddAttribute(node, "elemSize", (uint)signal.ElementSize);
      AddAttribute(node, "number", signal.Number);
      AddAttribute(node, "predefined", signal.Predefined);
      if (signal.DefaultEvent.HasValue)
      {
        // The default event is written as an int "raster" attribute only when it has a value. The
        // event collection is written as a "RasterList" child when it is not null.
        int raster = (int)signal.DefaultEvent.Value;
        AddAttribute(node, "raster", raster);
      }
      if (signal.Events != null)
      {
        WriteRasterReferences(node, "RasterList", signal.Events);
      }
    }

    /// <summary>
    /// "type" is the runtime class name. "daqList" stores the id GetDaqListId returns for the
    /// channel's list and is written only when a list is assigned.
    /// </summary>
    private void WriteSignal(XmlNode node, IProtocolChannel channel)
    {
      AddAttribute(node, "type", channel.GetType().Name);
      if (channel.List != null)
      {
        var daqId = GetDaqListId(channel.List);
        AddAttribute(node, "daqList", daqId);
      }
    }

    private void WriteSignal(XmlNode node, DiagnoseChannel channel)
    {
      AddAttribute(node, "type", channel.GetType().Name);
      AddAttribute(node, "requestRaster", channel.RequestRaster);
    }

    /// <summary>
    /// Protocol-specific attributes come first. Module id, array size and the carrier-signal data
    /// follow for every measurement, even one that matches no branch.
    /// </summary>
    private void WriteSignal(XmlNode node, Measurement signal)
    {
      if (signal is CcpVariable)
      {
        WriteSignal(node, signal as CcpVariable);
      }
      else if (signal is XcpVariable)
      {
        WriteSignal(node, signal as XcpVariable);
      }
      else if (signal is IndexedMeasurement)
      {
        WriteSignal(node, signal as IndexedMeasurement);
      }
      uint module = GetModuleId(signal.Module);
      AddAttribute(node, "module", module);
      AddAttribute(node, "arraySize", signal.ArraySize);
      WriteSignalBase(node, signal);
    }

    /// <summary>
    /// Writing this type raises the minimum file version to 560. The referenced signal is
    /// dereferenced without a check, so Signal must be set before saving.
    /// </summary>
    private void WriteSignal(XmlNode node, IndexedMeasurement signal)
    {
      SetMinFileVersion(560);
      AddAttribute(node, "type", signal.GetType().Name);
      AddAttribute(node, "signal", signal.Signal.Identifier);
      AddAttribute(node, "index", signal.Index);
    }
    #endregion //Measurements

    #region Devices

    /// <summary>
    /// Creates one "DeviceList" container and writes one Device element per entry, in collection
    /// order.
    /// </summary>
    private void WriteDevices(XmlNode root, Collection<IMeasureDevice> devices)
    {
      XmlNode node = root.OwnerDocument.CreateElement("DeviceList");
      root.AppendChild(node);
      foreach (var device in devices)
      {
        WriteDevice(node, device);
      }
    }

    /// <summary>
    /// PduDevice is checked before CanDevice, and the first matching branch sets "type". The shared
    /// attributes follow. InterfaceList and SignalList are always appended, even when empty.
    /// </summary>
    private void WriteDevice(XmlNode root, IMeasureDevice device)
    {
      XmlNode node = root.OwnerDocument.CreateElement("Device");
      root.AppendChild(node);
      if (device is PduDevice)
      {
        WriteDevice(node, device as PduDevice);
      }
      else if (device is CanDevice)
      {
        WriteDevice(node, device as CanDevice);
      }
      else if (device is ProtocolDevice)
      {
        WriteDevice(node, device as ProtocolDevice);
      }
      else if (device is SystemDevice)
      {
        WriteDevice(node, device as SystemDevice);
      }
      else if (device is DiagnoseDevice)
      {
        WriteDevice(node, device as DiagnoseDevice);
      }

      AddAttribute(node, "id", device.Id);
      AddAttribute(node, "name", device.Name);
      AddAttribute(node, "comment", device.Comment);
      if (device.Source != null)
      {
        // "source" stores only the Id of the source device and is written only when one is set.
        AddAttribute(node, "source", device.Source.Id);
      }
      WriteInterfaces(node, device.Interfaces);
      WriteSignalReference(node, device.Signals);
    }

    private void WriteDevice(XmlNode node, SystemDevice device)
    {
      AddAttribute(node, "type", device.GetType().Name);
    }

    private void WriteDevice(XmlNode node, DiagnoseDevice device)
    {
      AddAttribute(node, "type", device.GetType().Name);
      // Only OBD2 devices add "ecuAddr" and the service list. The "Services" element is created
      // only when at least one service exists, with one Service child per value in the Services
      // collection.
      if (device is Obd2DiagDevice)
      {
        var diagDevice = (Obd2DiagDevice)device;
        AddAttribute(node, "ecuAddr", diagDevice.Address);
        if (diagDevice.Services.Count > 0)
        {
          XmlNode servicesNode = node.OwnerDocument.CreateElement("Services");
          node.AppendChild(servicesNode);
          foreach (var service in diagDevice.Services.Values)
          {
            XmlNode serviceNode = servicesNode.OwnerDocument.CreateElement("Service");
            servicesNode.AppendChild(serviceNode);
            AddAttribute(serviceNode, "sid", service.SID);
            AddAttribute(serviceNode, "description", service.Description);
          }
        }
      }
    }

    /// <summary>
    /// Each interface is handed to WriteInterface with the new "InterfaceList" element as its
    /// parent.
    /// </summary>
    private void WriteInterfaces(XmlNode root, Collection<IInterface> ifaces)
    {
      XmlNode node = root.OwnerDocument.CreateElement("InterfaceList");
      root.AppendChild(node);
      foreach (var iface in ifaces)
      {
        WriteInterface(iface, node);
      }
    }

    private void WriteDevice(XmlNode node, CanDevice device)
    {
      // ECU devices are delegated to their own overload, which is responsible for the "type"
      // attribute.
      if (device is EcuDevice)
      {
        WriteDevice(node, device as EcuDevice);
      }
      else
      {    //plain CanDevice, which always uses attribute 'type'
        AddAttribute(node, "type", "CanDevice");
      }
    }

    private void WriteDevice(XmlNode node, PduDevice device)
    {
      // "ERR" stays the "type" for any PduDevice subclass not listed. Such a device is logged as
      // an error but still written.
      string type = "ERR";
      if (device is PduDeviceCan)
      {
        type = "PduDeviceCan";
      }
      else if (device is PduDeviceEthernet)
      {
        type = "PduDeviceEth";
      }
      else
      {
        LLog.Error("WriteDevice: Unknown device type '" + (device?.Name ?? "--") + "'");
      }
      AddAttribute(node, "type", type);
    }

    /// <summary>
    /// Each signal is referenced only by its Identifier inside a "Signal" child; no other signal
    /// data is written here.
    /// </summary>
    private void WriteSignalReference(XmlNode root, Collection<ISignal> signals)
    {
      XmlNode node = root.OwnerDocument.CreateElement("SignalList");
      root.AppendChild(node);
      foreach (var signal in signals)
      {
        XmlNode signalNode = root.OwnerDocument.CreateElement("Signal");
        node.AppendChild(signalNode);
        AddAttribute(signalNode, "id", signal.Identifier);
      }
    }

    #endregion //Devices

  } //class XmlConfigStorage
} //namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
