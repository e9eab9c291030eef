using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Xml;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols.SystemSignals;
using DE.Velmerix.UniConf.Base.Storage.Events;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage
{
    /// <summary>
    /// Implements the storage for an UniCan2 signal source.
    /// </summary>
    public class SystemSignalStorage : AbstractXmlStorage, ISignalSource
    {
        #region fields

        private Collection<IMeasureDevice> devices;

        /// <summary>
        /// List of all functions handled by this storage.
        /// </summary>
        private Dictionary<uint, IFunction> functions;

        #endregion fields

        #region c'tors

        /// <summary>
        /// Creates a new instance of type SystemSignalStorage.
        /// </summary>
        public SystemSignalStorage() : base(false)
        {
            this.devices = new Collection<IMeasureDevice>();
            this.functions = new Dictionary<uint, IFunction>();
            // MeasBusses has no setter, so it always starts with exactly one MeasBusSystem.
            this.MeasBusses = new List<IMeasureBus>() { new MeasBusSystem()  };
        }

        internal SystemSignalStorage(string filePath) : this()
        {
            // The path is escaped before the check, so characters such as spaces do not make a
            // plain file path fail. A null path throws from EscapeUriString.
            if (!Uri.IsWellFormedUriString(Uri.EscapeUriString(filePath), UriKind.RelativeOrAbsolute))
            {
                throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod(), 0);
            }
            // A relative path is resolved against the working directory at construction time, not
            // at load time.
            if (!Uri.TryCreate(filePath, UriKind.Absolute, out Uri uri))
            {
                uri = new Uri(Resources.UriFileScheme + Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + filePath);
            }
            if (uri == null)
            {
                throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod(), 0);
            }
            this.Location = uri;
        }

        #endregion c'tors

        #region events

        /// <summary>
        /// This event is raised when the user must be asked.
        /// </summary>
        public event EventHandler<DecisionEventArgs> DecisionEvent
        {
            // Handlers are discarded on subscription, so this storage never raises the event.
            add { }
            remove { }
        }

        /// <summary>
        /// This event is raised when the user options have to be set if CAN signal(s) are imported.
        /// </summary>
        public event EventHandler<ImportOptionsEventArgs> ImportOptionsEvent
        {
            // Handlers are discarded on subscription, so this storage never raises the event.
            add { }
            remove { }
        }

        #endregion events

        #region properties

        /// <summary>
        /// Gets the collection of devices.
        /// </summary>
        public Collection<IMeasureDevice> Devices
        {
            // Returns the live collection; Load clears and refills this same instance.
            get { return this.devices; }
        }


        /// <summary>
        /// Gets the list of related measure busses.
        /// </summary>
        public IList<IMeasureBus> MeasBusses { get; }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public uint Id
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the source path.
        /// </summary>
        public string SourcePath
        {
            get { return this.Location.ToString(); }
        }

        /// <summary>
        /// Gets the source type.
        /// </summary>
        public string SourceTypeString
        {
            get { return ResSignalSource.SystemDb; }
        }

        /// <summary>
        /// Determines whether there are a AUTOSAR import.
        /// </summary>
        public bool HasArPdus
        {
            // Always false; the setter ignores any assigned value.
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Determines whether there are a device interface is given.
        /// </summary>
        public bool UseDeviceInterface
        {
            get
            {
                return false;
            }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// See <see cref="IStorage.CanHandle"></see>.
        /// </summary>
        public override bool CanHandle(string filePath)
        {
            return this.CanHandle(filePath, ResSignalSource.XmlSystemDb, "1.00");
        }

        /// <summary>
        /// Loads the storage defined by location. Before the load
        /// occurs will the structure data cleared.
        /// </summary>
        public virtual bool Load()
        {
            var root = this.Xml.DocumentElement;
            // A missing root returns before Init, so previously loaded functions and devices are
            // kept.
            if (root == null)
            {
                return false;
            }
            this.Init();
            XmlNode nodeFunctions = null;
            XmlNode nodeDevices = null;
            // If several DeviceList or function list elements exist, only the last of each is
            // read.
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name == "DeviceList")
                {
                    nodeDevices = node;
                }
                else if (node.Name == ResSignalSource.XmlFunctionList)
                {
                    nodeFunctions = node;
                }
            }
            // Functions are read before devices whatever their order in the document, because
            // every signal resolves its function id through GetFunction, which throws for an id
            // not yet loaded.
            if (nodeFunctions != null)
            {
                this.ReadFunctions(nodeFunctions);
            }
            if (nodeDevices != null)
            {
                this.ReadDevices(nodeDevices);
            }
            // The result is true only if at least one device was read; a file with functions but
            // no devices reports false.
            return this.devices != null && this.devices.Count > 0;
        }

        /// <summary>
        /// Reads the Function "FactorOffset".
        /// </summary>
        /// <param name="node">Current node.</param>
        private static IFunction ReadFactorOffset(XmlNode node)
        {
            var factorOffset = new FactorOffset()
            {
                Factor = GetFloatingAttribute(node, "factor"),
                Offset = GetFloatingAttribute(node, "offset"),
            };
            return factorOffset;
        }

        /// <summary>
        /// Reads the Signal type from the given Xml node.
        /// </summary>
        private static SignalType ReadSignalType(XmlNode node)
        {
            // The cast does no range check, so a number with no matching SignalBaseType member is
            // kept unchanged.
            var signalType = new SignalType()
            {
                BaseType = (SignalBaseType)GetUnsignedAttribute(node, "type"),
                DataSize = GetUnsignedAttribute(node, "dataSize")
            };
            return signalType;
        }

        /// <summary>
        /// Determines the signal value depending on it's base type is an 
        /// Xml attribute with the value.
        /// </summary>
        /// <param name="type">The signal base type.</param>
        /// <param name="attr">The Xml attribute with the value.</param>
        /// <returns>The value.</returns>
        private static object DetermineValue(BaseType type, XmlAttribute attr)
        {
            // Text that does not parse gives zero of the target type instead of an exception, e.g.
            // "abc" with Integer gives 0L. Decimal uses the current culture's number format.
            // Constant keeps the raw string, and any other base type gives null.
            object value;
            switch (type)
            {
                case BaseType.Constant:
                    {
                        value = attr.Value;
                        break;
                    }
                case BaseType.Decimal:
                    {
                        value = double.TryParse(attr.Value, out double val) ? val : 0d;
                        break;
                    }
                case BaseType.Integer:
                    {
                        value = long.TryParse(attr.Value, out long val) ? val : 0L;
                        break;
                    }
                case BaseType.Unsigned:
                    {
                        value = ulong.TryParse(attr.Value, out ulong val) ? val : 0UL;
                        break;
                    }
                default:
                    {
                        value = null;
                        break;
                    }
            }
            return value;
        }

        /// <summary>
        /// Does an initialisation of the member.
        /// </summary>
        private void Init()
        {
            // The existing collections are cleared in place rather than replaced, so a collection
            // obtained earlier from Devices stays the same instance and sees the reloaded content.
            if (this.functions == null)
            {
                this.functions = new Dictionary<uint, IFunction>();
            }
            else
            {
                this.functions.Clear();
            }
            if (this.devices == null)
            {
                this.devices = new Collection<IMeasureDevice>();
            }
            else
            {
                this.devices.Clear();
            }
        }

        /// <summary>
        /// Reads the functions from the Xml storage.
        /// </summary>
        /// <param name="node">Current node.</param>
        private void ReadFunctions(XmlNode node)
        {
            IFunction func;
            // Only FactorOffset elements create functions; other children are skipped.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == typeof(FactorOffset).Name)
                {
                    func = ReadFactorOffset(child);
                }
                else
                {
                    func = null;
                }
                if (func != null)
                {
                    // Dictionary.Add throws ArgumentException when two functions share an id.
                    this.functions.Add(GetUnsignedAttribute(child, "id"), func);
                }
            }
        }

        /// <summary>
        /// Reads the devices which may contain CanDevice or UniCanLogger.
        /// </summary>
        /// <param name="node">Current node.</param>
        private void ReadDevices(XmlNode node)
        {
            // Element names are matched against CLR type names, so renaming CanDevice or
            // UniCan2Logger changes which XML elements are accepted. A UniCan2Logger element is
            // read as a SystemDevice.
            IMeasureDevice device = null;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == typeof(CanDevice).Name)
                {
                    device = this.ReadCanDevice(child);
                }
                else if (child.Name == typeof(UniCan2Logger).Name)
                {
                    device = this.ReadSystemDevice(child);
                }
                else
                {
                    device = null;
                }
                if (device != null)
                {
                    this.devices.Add(device);
                }
            }
        }

        /// <summary>
        /// Reads a CanDevice from the given Xml node.
        /// </summary>
        /// <param name="node">Current node.</param>
        private IMeasureDevice ReadCanDevice(XmlNode node)
        {
            var canDevice = new CanDevice();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == typeof(CanMessage).Name)
                {
                    this.ReadCanMessage(child, canDevice);
                }
            }
            canDevice.Comment = GetAttribute(node, "comment");
            canDevice.Name = GetAttribute(node, "name");
            canDevice.Source = this;
            return canDevice;
        }

        /// <summary>
        /// Reads the CanMessage from the given Xml node.
        /// </summary>
        /// <param name="node">Current node.</param>
        private void ReadCanMessage(XmlNode node, CanDevice device)
        {
            // The message is never added to the device itself; it is reachable only through the
            // series of its signals, so a message without signals is built and dropped.
            var msg = new CanMessage();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == typeof(CanSignal).Name)
                {
                    var signal = this.ReadCanSignal(child);
                    if (signal != null)
                    {
                        signal.MeasureDevice = device;
                        device.AddSignal(signal);
                        msg.AddSignal(signal);
                        signal.AddSeries(msg);
                    }
                }
            }
            msg.Comment = GetAttribute(node, "comment");
            msg.Name = GetAttribute(node, "name");
            msg.MessageId = GetUnsignedAttribute(node, "canId");
        }

        /// <summary>
        /// Reads the CanSignal from the given Xml node.
        /// </summary>
        /// <param name="node">Current node.</param>
        private CanSignal ReadCanSignal(XmlNode node)
        {
            var canSignal = new CanSignal();
            canSignal.Comment = GetAttribute(node, "comment");
            canSignal.Format = GetAttribute(node, "format");
            // An id missing from the function list throws InvalidOperationException and aborts the
            // whole Load, leaving the storage partly filled.
            canSignal.Function = this.GetFunction(GetUnsignedAttribute(node, "function"));
            canSignal.IsMotorola = GetBooleanAttribute(node, "isMotorola");
            canSignal.Name = GetAttribute(node, "name");
            // The value is narrowed to a byte; in an unchecked context values above 255 wrap, e.g.
            // 300 becomes 44.
            canSignal.DataOffset = (byte)GetUnsignedAttribute(node, "offset");
            canSignal.Unit = GetAttribute(node, "unit");
            // IsMultiplexed is always false here, even though a multiplexer value is still read
            // from muxValue.
            canSignal.IsMultiplexed = false;
            canSignal.MultiplexerValue = GetUnsignedAttribute(node, "muxValue");
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == typeof(SignalType).Name)
                {
                    var signaltype = ReadSignalType(child);
                    // ReadSignalType never returns null. With several SignalType children, the
                    // last one wins.
                    if (signaltype != null)
                    {
                        canSignal.SignalType = signaltype;
                    }
                }
            }
            // A missing min or max attribute leaves the current value untouched. The value is
            // converted according to ValueType.BaseType at this point.
            var attr = node.Attributes[ResSignalSource.XmlAttrMin];
            if (attr != null)
            {
                canSignal.ValueType.Min = DetermineValue(canSignal.ValueType.BaseType, attr);
            }
            attr = node.Attributes[ResSignalSource.XmlAttrMax];
            if (attr != null)
            {
                canSignal.ValueType.Max = DetermineValue(canSignal.ValueType.BaseType, attr);
            }
            return canSignal;
        }

        /// <summary>
        /// Reads the UniCanLogger from the given Xml node.
        /// </summary>
        /// <param name="node">Current node.</param>
        private IMeasureDevice ReadSystemDevice(XmlNode node)
        {
            var uniCanDevice = new SystemDevice();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == typeof(SystemMessage).Name)
                {
                    this.ReadSystemMessage(child, uniCanDevice);
                }
            }
            uniCanDevice.Comment = GetAttribute(node, "comment");
            uniCanDevice.Name = GetAttribute(node, "name");
            uniCanDevice.Source = this;
            return uniCanDevice;
        }

        /// <summary>
        /// Reads the UniCanLoggerMsg from the given Xml node.
        /// </summary>
        /// <param name="node">Current node.</param>
        private void ReadSystemMessage(XmlNode node, SystemDevice device)
        {
            var msg = new SystemMessage();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == typeof(SystemSignal).Name)
                {
                    var signal = this.ReadSystemSignal(child);
                    if (signal != null)
                    {
                        signal.MeasureDevice = device;
                        device.AddSignal(signal);
                        msg.AddSignal(signal);
                        signal.AddSeries(msg);
                    }
                }
            }
            msg.Comment = GetAttribute(node, "comment");
            msg.Name = GetAttribute(node, "name");
            // The OR sets bits 29 and 30 on top of the stored id and keeps any bits already set,
            // e.g. systemId 0x12 becomes 0x60000012.
            msg.SystemId = GetUnsignedAttribute(node, ResSignalSource.XmlAttrSystemId) | 0x60000000u;
        }

        /// <summary>
        /// Reads the UniCanLoggerSignal from the given Xml node.
        /// </summary>
        /// <param name="node">Current node.</param>
        private SystemSignal ReadSystemSignal(XmlNode node)
        {
            var uniSignal = new SystemSignal();
            uniSignal.Comment = GetAttribute(node, "comment");
            uniSignal.Format = GetAttribute(node, "format");
            uniSignal.Function = this.GetFunction(GetUnsignedAttribute(node, "function"));
            uniSignal.IsMotorola = GetBooleanAttribute(node, "isMotorola");
            uniSignal.Name = GetAttribute(node, "name");
            // The value is narrowed to a byte as for CAN signals, so values above 255 wrap.
            uniSignal.DataOffset = (byte)(GetUnsignedAttribute(node, "offset"));
            uniSignal.Unit = GetAttribute(node, "unit");
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == typeof(SignalType).Name)
                {
                    var signaltype = ReadSignalType(child);
                    if (signaltype != null)
                    {
                        uniSignal.SignalType = signaltype;
                    }
                }
            }
            var attr = node.Attributes[ResSignalSource.XmlAttrMin];
            if (attr != null)
            {
                uniSignal.ValueType.Min = DetermineValue(uniSignal.ValueType.BaseType, attr);
            }
            attr = node.Attributes[ResSignalSource.XmlAttrMax];
            if (attr != null)
            {
                uniSignal.ValueType.Max = DetermineValue(uniSignal.ValueType.BaseType, attr);
            }
            return uniSignal;
        }

        /// <summary>
        /// Gets the function with the given Id.
        /// </summary>
        /// <param name="id">ID of the function.</param>
        private IFunction GetFunction(uint id)
        {
            if (!this.functions.ContainsKey(id))
            {
                throw new InvalidOperationException();
            }
            return this.functions[id];
        }

        #endregion methods
    }
}
